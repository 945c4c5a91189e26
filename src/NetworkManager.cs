/*
 * Matches two players for a networked match using Unity's legacy networking, then hands off to the
 * versus and game scenes. Start resets the flags and begins SearchForHosts, which asks the master
 * server for hosts under kServerSignature. Update then acts as a state machine: it tries each
 * listed host in turn and, if none is joinable, starts its own server. Once the peers are
 * connected, both sides exchange username and experience through the SendPlayerInformation RPC.
 * After that the versus scene is loaded additively, and the game scene is loaded when that scene
 * reports it has finished. The Unity callbacks OnConnectedToServer, OnPlayerConnected and
 * OnFailedToConnect move the state forward between these steps.
 */
using UnityEngine;
using System.Collections;

public class NetworkManager : MonoBehaviour
{

    private const int kPort = 64001;
    /// <summary>
    /// Passed to Network.InitializeServer, so the hosted game accepts a single client.
    /// </summary>
    private const int kMaxConnections = 1;
    /// <summary>
    /// Game type name used both to register a host and to request the host list, so only hosts of
    /// this game are found.
    /// </summary>
    private const string kServerSignature = "SimultaneousNetworkHost";

    //network enumeration
    private enum NetworkState
    {
        Unknown,
        InitialiseNetwork,
        StartServer,
        NetworkInitialized,
        SendInformation,
        InformationReceived,
        LoadingVersusScene,
        MatchStart
    };

    private HostData[] _hostData;
    private string _serverMessage;
    private string _serverDescription;
    private GUIStyle _serverStyle;
    private bool _connectionError;
    private bool _useNATPunchThrough;

    //loading scene
    private bool _loaded;

    private bool _informationSent;
    private bool _informationReceived;

    /// <summary>
    /// Only read in Update and OnGUI; set by Start, the coroutines, StartServer and the network
    /// callbacks.
    /// </summary>
    private NetworkState state = NetworkState.Unknown;

    /// <summary>
    /// Index into _hostData of the next host to try; OnFailedToConnect and the InitialiseNetwork
    /// case advance it past hosts that cannot be used.
    /// </summary>
    private int _currentServer = 0;

    private void Awake()
    {

        _serverMessage = string.Empty;
        
        // Used as the description of the host this player registers, so it is what other players
        // see in the host list.
        _serverDescription = Gamedata.Instance.Username;
        if (_serverDescription == null || _serverDescription.Length == 0) _serverDescription = "TestRun";

        _serverStyle = new GUIStyle();
        _serverStyle.alignment = TextAnchor.MiddleCenter;
        // Font size is scaled by the vertical screen scale, so the message keeps its proportion on
        // other resolutions.
        _serverStyle.fontSize = (int)(80 * Gamedata.Instance.ScreenScale.y);
    }

    private void Start()
    {
        _loaded = false;
        _informationSent = false;
        _informationReceived = false;
        _connectionError = false;
        _currentServer = 0;
        state = NetworkState.Unknown;
        // In LAN mode the master server is the one at the profile's address on port 64000, and NAT
        // punch-through is off. Otherwise punch-through is used only when this machine has no
        // public address.
        if (ProfileManagment.Instance.UseLANServer)
        {
            MasterServer.port = 64000;
            MasterServer.ipAddress = ProfileManagment.Instance.LANIPAddress;
            _useNATPunchThrough = false;
        }
        else _useNATPunchThrough = !Network.HavePublicAddress();

        StartCoroutine(SearchForHosts());
    }

    private void Update()
    {
		// Runs before the switch on every frame. While waiting for an opponent, or after a failed
		// server start, the confirm inputs unregister the host, disconnect and return to level 0.
		if (state == NetworkState.NetworkInitialized || _connectionError)
		{
			if(Input.GetButtonDown("Enter")||
   				InputManager.Instance.Input.Button.SW5||
   				InputManager.Instance.Input.Button.SW6)
			{
		      MasterServer.UnregisterHost();
		      Network.Disconnect();
		      Application.LoadLevel(0);
		    }
		}

        switch (state)
        {
            case NetworkState.InitialiseNetwork:
                // The list is polled only once, on the first frame of this state. Later frames and
                // retries from OnFailedToConnect reuse the same list.
                if (_hostData == null)
                {
                    _hostData = MasterServer.PollHostList();
                }

                if (_hostData.Length > 0)
                {
                    if (_currentServer < _hostData.Length)
                    {
                        // A host is tried only if it reports at most one connected player.
                        if (_hostData[_currentServer].connectedPlayers <= 1)
                        {
                            NetworkConnectionError error = Network.Connect(_hostData[_currentServer]);
                            // NoError only means the connection attempt started. Success arrives
                            // later through OnConnectedToServer and failure through
                            // OnFailedToConnect.
                            if (error.Equals(NetworkConnectionError.NoError))
                            {
                                _serverMessage = "connected to " + _hostData[_currentServer].gameName;
                                state = NetworkState.NetworkInitialized;
                            }
                            else
                            {
                                _currentServer++;
                            }
                        }
                        else
                        {
                            _currentServer++;
                        }
                    }
                    else
                    {
                        // Every listed host has been tried or skipped, so this player becomes the
                        // host instead.
                        state = NetworkState.StartServer;
                    }
                }
                else
                {
                    state = NetworkState.StartServer;
                }
                break;
            case NetworkState.StartServer:
                _serverMessage = "no game available, waiting for player";
                StartServer();
                // Set whatever StartServer returns; on failure StartServer only sets
                // _connectionError and the message, which lets the escape check at the top of
                // Update return to the menu.
                state = NetworkState.NetworkInitialized;
                break;
            case NetworkState.SendInformation:
                // Checked before the send below, so the state changes at the earliest on the frame
                // after this side's RPC has gone out.
                if (_informationReceived && _informationSent)
                {
                    state = NetworkState.InformationReceived;
                }

                if (!_informationSent)
                {
                    _informationSent = true;
                    // Calls SendPlayerInformation on the other peer, which stores this player's
                    // name and experience there as the enemy data.
                    networkView.RPC("SendPlayerInformation", RPCMode.Others, Gamedata.Instance.Username, Gamedata.Instance.CurrentExperience);
                }

                break;
            case NetworkState.InformationReceived:
                // The state is left at once, so this case runs for a single frame; _loaded also
                // stops a second load coroutine.
                state = NetworkState.LoadingVersusScene;
                if (!_loaded) StartCoroutine(LoadVersusScene());
                break;
            case NetworkState.MatchStart:
                GameObject vs = GameObject.Find("Versus");
                // Polls every frame until the additively loaded versus scene contains an object
                // named Versus whose component reports it is finished.
                if (vs != null && vs.GetComponent<Versus>().IsFinished())
                {
                    Gamedata.Instance.NetworkPlay = true;
                    Application.LoadLevel(5);
                }
                break;
        }
    }

    /// <summary>
    /// if the client couldnt connect to an existing server, start a new server or look for another server
    /// </summary>
    private void OnFailedToConnect(NetworkConnectionError error)
    {

        // Advances to the next host and retries it through the InitialiseNetwork case; when the
        // index has run past the list, this player hosts instead.
        if (_currentServer < _hostData.Length)
        {
            _currentServer++;
            state = NetworkState.InitialiseNetwork;
        }
        else
        {
            state = NetworkState.StartServer;
        }
    }

    /// <summary>
    /// client send player informations
    /// </summary>
    private void OnConnectedToServer()
    {
        // Client side: the connection started in Update has succeeded.
        state = NetworkState.SendInformation;
    }

    /// <summary>
    /// server sends player informations, when the client has arrived
    /// </summary>
    private void OnPlayerConnected(NetworkPlayer player)
    {
        // Server side: the single client has joined, so both peers now move to the exchange step.
        state = NetworkState.SendInformation;

        //do not allow further server entries
        Network.maxConnections = -1;
    }

    /// <summary>
    /// start the network server and register as dedicated host
    /// </summary>
    private void StartServer()
    {
        NetworkConnectionError error = Network.InitializeServer(kMaxConnections, kPort, _useNATPunchThrough);

        if (error.Equals(NetworkConnectionError.NoError))
        {
            // Registering under kServerSignature makes this host visible to SearchForHosts on
            // other players' machines.
            MasterServer.RegisterHost(kServerSignature, _serverDescription);
            state = NetworkState.NetworkInitialized;
        }
        else
        {
            _connectionError = true;
            _serverMessage = "can't create server, try again!";
        }
    }

    /// <summary>
    /// looks for an other host in LAN or on MasterServer
    /// </summary>
    public IEnumerator SearchForHosts()
    {
        MasterServer.ClearHostList();
        MasterServer.RequestHostList(kServerSignature);

        // Gives the master server one second to answer before Update polls the host list.
        yield return new WaitForSeconds(1.0f);

        state = NetworkState.InitialiseNetwork;
    }

    /// <summary>
    /// shows the current state
    /// </summary>
    private void OnGUI()
    {
        if (state != NetworkState.MatchStart)
            GUI.Label(new Rect(0, 0, Screen.width, Screen.height), _serverMessage, _serverStyle);
    }

    /// <summary>
    /// recieves the opponent level and username
    /// </summary>
    [RPC]
    private void SendPlayerInformation(string enemyName, int enemyExperience)
    {
        Gamedata.Instance.EnemyName = enemyName;
        Gamedata.Instance.EnemyExperience = enemyExperience;
        // Together with _informationSent, this lets the SendInformation case move on.
        _informationReceived = true;
    }

    /// <summary>
    /// adds the versus scene additiv
    /// </summary>
    private IEnumerator LoadVersusScene()
    {
        _loaded = true;
        Application.LoadLevelAdditive(9);
        // Waits for a physics step so the additive scene is in place before MatchStart starts
        // looking for its Versus object.
        yield return new WaitForFixedUpdate();
        state = NetworkState.MatchStart;
    }

    /// <summary>
    /// when the application is quit, send feedback to arduino...(cause on windows, you cant close a serialport)
    /// </summary>
    private void OnApplicationQuit()
    {
        InputManager.Instance.Shutdown();
    }
}
