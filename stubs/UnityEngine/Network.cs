// Stand-in for the game engine's legacy networking and its web requests, on this machine only:
// one peer over TCP (one line a message), RPCs by method name, a master server client (its server
// is stubs/Server) and WWW over HttpClient. Messages reach the scripts on the main loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum NetworkConnectionError { NoError, CreateSocketOrThreadFailure, ConnectionFailed }

    public enum RPCMode { Others }

    public enum NetworkStateSynchronization { Off }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute { }

    public struct NetworkPlayer { }

    public class HostData
    {
        public string gameName;
        public int connectedPlayers;
        internal string[] ip;
        internal int port;
    }

    public class NetworkView : Behaviour
    {
        public NetworkStateSynchronization stateSynchronization { get; set; }

        /// <summary>
        /// The mode is ignored and each argument travels as text tagged int or string, so any other
        /// type arrives as a string, while the engine's RPCs carry floats, vectors and quaternions
        /// as themselves.
        /// </summary>
        public void RPC(string name, RPCMode mode, params object[] args) =>
            Network.Send(name + "\t" + string.Join("\t", args.Select(a => (a is int ? "i:" : "s:") + Uri.EscapeDataString(a.ToString()))));
    }

    public static class Network
    {
        static readonly ConcurrentQueue<Action> _inbox = new ConcurrentQueue<Action>();
        static TcpListener _listener;
        static TcpClient _peer;
        static StreamWriter _writer;

        public static int maxConnections { get; set; }

        /// <summary>
        /// Always false in this stub, whereas the engine reports whether the machine has a public
        /// IP address.
        /// </summary>
        public static bool HavePublicAddress() => false;

        internal static void Dispatch()
        {
            while (_inbox.TryDequeue(out var action)) action();
        }

        static void Broadcast(string message, object arg = null)
        {
            foreach (var b in Engine.Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                Engine.Call(b, message, arg);
        }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            try
            {
                // Listens on the loopback address only and ignores useNat, unlike the engine's
                // server, which other machines can reach.
                _listener = new TcpListener(IPAddress.Loopback, listenPort);
                _listener.Start();
            }
            catch (SocketException)
            {
                _listener = null;
                return NetworkConnectionError.CreateSocketOrThreadFailure;
            }
            maxConnections = connections;
            MasterServer.hostPort = listenPort;
            Task.Run(() => Accept(_listener));
            return NetworkConnectionError.NoError;
        }

        static async Task Accept(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                    // A second client is refused while one peer is attached, even when connections
                    // is above one, whereas the engine admits up to that many.
                    if (_peer != null || maxConnections < 1)
                    {
                        await writer.WriteLineAsync("FULL");
                        client.Close();
                        continue;
                    }
                    await writer.WriteLineAsync("OK");
                    Attach(client, writer);
                    MasterServer.SetPlayers(2);
                    _inbox.Enqueue(() => Broadcast("OnPlayerConnected", new NetworkPlayer()));
                }
            }
            catch (Exception) { }
        }

        public static NetworkConnectionError Connect(HostData host)
        {
            Task.Run(async () =>
            {
                try
                {
                    var client = new TcpClient();
                    await client.ConnectAsync(host.ip[0], host.port);
                    var reader = new StreamReader(client.GetStream());
                    if (await reader.ReadLineAsync() != "OK") throw new IOException("host is full");
                    Attach(client, new StreamWriter(client.GetStream()) { AutoFlush = true }, reader);
                    _inbox.Enqueue(() => Broadcast("OnConnectedToServer"));
                }
                catch (Exception)
                {
                    _inbox.Enqueue(() => Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
                }
            });
            return NetworkConnectionError.NoError;
        }

        static void Attach(TcpClient client, StreamWriter writer, StreamReader reader = null)
        {
            _peer = client;
            _writer = writer;
            reader ??= new StreamReader(client.GetStream());
            Task.Run(async () =>
            {
                try
                {
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        var message = line;
                        _inbox.Enqueue(() => Receive(message));
                    }
                }
                catch (Exception) { }
            });
        }

        internal static void Send(string message)
        {
            try { _writer?.WriteLine(message); }
            catch (Exception e) { Console.Error.WriteLine("RPC not sent: " + e.Message); }
        }

        static void Receive(string message)
        {
            var parts = message.Split('\t');
            var args = parts.Skip(1).Where(p => p.Length > 0)
                .Select(p => p[0] == 'i' ? (object)int.Parse(p.Substring(2)) : Uri.UnescapeDataString(p.Substring(2))).ToArray();
            // The scripts of every live NetworkView get the call, not just those of the view it
            // was sent from, since no view id travels with the message as it does in the engine.
            foreach (var view in Engine.Live().Select(g => g.GetComponent<NetworkView>()).Where(v => v != null).ToList())
                foreach (var b in view.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    var method = b.GetType().GetMethod(parts[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (method != null && method.IsDefined(typeof(RPC))) Engine.Call(b, parts[0], args);
                }
        }

        public static void Disconnect()
        {
            // No OnDisconnectedFromServer message is broadcast here, while the engine sends one on
            // disconnect.
            _peer?.Close();
            _peer = null;
            _writer = null;
            if (_listener == null) return;
            _listener.Stop();
            _listener = null;
            MasterServer.UnregisterHost();
        }
    }

    public static class MasterServer
    {
        static TcpClient _registration;
        static StreamWriter _registrationWriter;
        static string _gameType, _gameName;
        static Task<HostData[]> _hostList;
        internal static int hostPort;

        public static string ipAddress { get; set; } = "127.0.0.1";
        public static int port { get; set; } = 23466;

        public static void RegisterHost(string gameType, string gameName)
        {
            _gameType = gameType;
            _gameName = gameName;
            try
            {
                _registration = new TcpClient(ipAddress, port);
                _registrationWriter = new StreamWriter(_registration.GetStream()) { AutoFlush = true };
                SetPlayers(1);
            }
            catch (SocketException e)
            {
                Console.Error.WriteLine("master server not reached: " + e.Message);
            }
        }

        internal static void SetPlayers(int players)
        {
            try { _registrationWriter?.WriteLine($"REGISTER {_gameType} {hostPort} {players} {_gameName}"); }
            catch (IOException) { }
        }

        public static void UnregisterHost()
        {
            _registration?.Close();
            _registration = null;
            _registrationWriter = null;
        }

        public static void RequestHostList(string gameType)
        {
            string address = ipAddress;
            int masterPort = port;
            _hostList = Task.Run(() =>
            {
                using var client = new TcpClient(address, masterPort);
                var stream = client.GetStream();
                new StreamWriter(stream) { AutoFlush = true }.WriteLine("LIST " + gameType);
                var reader = new StreamReader(stream);
                var hosts = new List<HostData>();
                string line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                {
                    var f = line.Split(' ', 4);
                    hosts.Add(new HostData { ip = new[] { f[0] }, port = int.Parse(f[1]), connectedPlayers = int.Parse(f[2]), gameName = f[3] });
                }
                return hosts.ToArray();
            });
        }

        public static HostData[] PollHostList() =>
            _hostList != null && _hostList.IsCompletedSuccessfully ? _hostList.Result : new HostData[0];

        public static void ClearHostList() => _hostList = null;
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public sealed class WWW
    {
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10), DefaultRequestHeaders = { ConnectionClose = true } };
        readonly Task _request;

        public string text { get; private set; } = string.Empty;
        public string error { get; private set; }
        internal bool isDone => _request.IsCompleted;

        public WWW(string url) { _request = Fetch(() => _client.GetAsync(url)); }

        public WWW(string url, WWWForm form) { _request = Fetch(() => _client.PostAsync(url, new FormUrlEncodedContent(form.fields))); }

        async Task Fetch(Func<Task<HttpResponseMessage>> send)
        {
            try
            {
                var response = await send();
                text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
