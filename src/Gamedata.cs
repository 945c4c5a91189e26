/*
 * Keeps match state shared by all mini-games in one persistent object: whether a round is running
 * or finished, elapsed time, penalties, network opponent data and the user's profile values. Awake
 * registers the instance and keeps it across scene loads, and Instance creates a "GameData" object
 * on first access if none is registered. Update advances the game time, loads the follow-up scene
 * when a round ends, and manages a NetworkView for network matches. SpawnFailSign ends a round and
 * either reports the time to the other peer or records a new best time.
 */
using UnityEngine;

public class Gamedata : MonoBehaviour
{
	public const string kVersion = "1.52";

    public Vector2 CountdownTextSize;
    public GUIStyle CountDownTextStyle;
    public Vector2 ScreenScale;	

	private static Gamedata _instance;

    #region Network
    public bool NetworkPlay { get; set; }
    public bool EnemyLost { get; set; }
    public string EnemyName { get; set; }
    public int EnemyTime { get; set; }
    public int EnemyExperience { get; set; }
    #endregion

    public bool ShowTutorial { get; set; }

    public bool IsRunning { get; set; }
    public bool IsFinished { get; set; }

    public int Penalty { get; set; }
    public float GameTime { get; set; }

    public bool InputUsername { get; set; }

    #region UserStuff
    const int kTargetScreenX = 1920;
    const int kTargetScreenY = 1080;
    const float kTitleBarSizeY = 0.06f;

    public string Username { get; set; }
    public int BestTime { get; set; }
    public int CurrentExperience { get; set; }
    public int UserLevel { get; set; }
    #endregion

    private Gamedata()
	{

	}

	private void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(_instance);

        // Scale of the current screen against 1920x1080; for example, 1280x720 gives about 0.667
        // on both axes.
        ScreenScale.x = Screen.width / (float)kTargetScreenX;
        ScreenScale.y = Screen.height / (float)kTargetScreenY;
    }
	
	// Use this for initialization
	void Start()
	{
		Reset();

        // With a main camera present the font is shrunk to 47 percent, so at 1080 lines it becomes
        // (int)(85 * 0.47) = 39 points. The measured size of "00" fits the two-digit countdowns
        // drawn by the games.
        float widthFactor = 1f;
        if (Camera.main != null)
        {
            widthFactor = 0.47f;
        }
        CountDownTextStyle = new GUIStyle();
        CountDownTextStyle.normal.textColor = Color.white;
        CountDownTextStyle.fontSize = (int)(85 * widthFactor * ScreenScale.y);
        CountdownTextSize = CountDownTextStyle.CalcSize(new GUIContent("00"));

        UserLevel = CalculateLevel(CurrentExperience);
    }

    public void Instantiate()
    {
    }

	// Update is called once per frame
	public void Update()
	{
		if (IsRunning)
		{
			GameTime += Time.deltaTime;
		}

        // In a network match, once this side has finished and the opponent's loss message has
        // arrived, scene 10 is loaded.
        if (NetworkPlay && IsFinished && EnemyLost)
        {
            Application.LoadLevel(10);
        }
        if (IsFinished && InputManager.Instance.UsingBoard)
        {
            InputManager.Instance.GetSpecialHardware().DisableAllLED();
        }
		// Outside a network match, a finished round is left by Enter or buttons SW5 or SW6, which
		// resets state and returns to scene 0.
		if (!NetworkPlay && IsFinished && (Input.GetButton("Enter") || InputManager.Instance.Input.Button.SW5 || InputManager.Instance.Input.Button.SW6))
		{
			Reset();
            Application.LoadLevel(0);
		}

        // The NetworkView is added only when needed, with state synchronization off, so it serves
        // RPCs such as SendLooseMessage; Reset removes it again.
        if (NetworkPlay && _instance.gameObject.GetComponent<NetworkView>() == null)
        {
            _instance.gameObject.AddComponent<NetworkView>();
            networkView.stateSynchronization = NetworkStateSynchronization.Off;
        }
	}
	
	public void Reset()
	{
		IsFinished = false;
        ShowTutorial = false;

        UserLevel = Instance.CalculateLevel(CurrentExperience);

        if (_instance.gameObject.GetComponent<NetworkView>() != null)
        {
            Destroy(networkView);
        }
	}

	public static Gamedata Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("GameData").AddComponent<Gamedata>();
			}
			return _instance;
		}
	}

	public void SpawnFailSign(Vector3 position)
	{	
		IsRunning = false;
		IsFinished = true;

		Instantiate(Resources.Load("Prefabs/FailSign"), position, Quaternion.identity);
        // The RPC carries the game time rounded to whole seconds; locally the best time is stored
        // the same way and the profile is saved only when it improves.
        if (NetworkPlay)
        {
            _instance.gameObject.networkView.RPC("SendLooseMessage", RPCMode.Others, (int)(Instance.GameTime + 0.5f));
        }
        else if (GameTime > BestTime)
        {
            BestTime = (int)(GameTime + 0.5f);
            ProfileManagment.Instance.SaveUserProfile();
        }
	}

    #region Experience System
    public int CalculateLevel(int experience)
    {
        // Level is the floor of sqrt(experience / 60): 540 points give sqrt(9) = 3, while 539
        // still give 2.
        return (int)System.Math.Sqrt(experience / 60f);
    }

    public int CalculateNextLevel(int level)
    {
        // Experience at which level + 1 begins, 60 * (level + 1)^2; for level 3 that is 960.
        return 60 * ((level * level) + (2 * level) + 1);
    }

    public int CalculatePrevLevel(int level)
    {
        // The formula 60 * (level - 1)^2 would give 60 for level 0, so that case returns 0
        // instead.
        if (level == 0)
        {
            return 0;
        }
        return 60 * ((level * level) - (2 * level) + 1);
    }

    public int CalculateExperienceGain()
    {
        int timeGain = (int)(Instance.GameTime + 0.5f);

        // Finishing below the opponent's time earns a third of the seconds, rounded: 30 against 40
        // gives 10. Otherwise the seconds gain 5 percent of the time per level the opponent is
        // above, clamped to 10 levels either way, so 50 seconds against an opponent 4 levels
        // higher adds 10 for 60.
        if (timeGain < Instance.EnemyTime)
        {
            timeGain = (int)((timeGain * 0.33f) + 0.5f);
        }
        else
        {
            int levelDiff = Instance.CalculateLevel(Instance.EnemyExperience) - Instance.UserLevel;

            if (levelDiff > 10)
            {
                levelDiff = 10;
            }
            if (levelDiff < -10)
            {
                levelDiff = -10;
            }

            timeGain += (int)(Instance.GameTime * (5 * levelDiff) * 0.01f);
        }


        Instance.CurrentExperience += timeGain;

        return timeGain;
    }
    #endregion

    #region RPC
    /// <summary>
    /// Called through the opponent's SpawnFailSign over the network; it marks their loss and stores
    /// their rounded time for CalculateExperienceGain.
    /// </summary>
    [RPC]
    private void SendLooseMessage(int enemyTime)
    {
        EnemyLost = true;
        EnemyTime = enemyTime;
    }
    #endregion
}
