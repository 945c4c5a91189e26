// Stand-in for the game's web service (ranks and version check) and for the engine's master server,
// with its data in memory, listening on this machine only.
// Arguments: [version, default the game's own] [web service port, default 23480, as in src/settings.txt].
// The master server listens on 23466 (the engine's default) and 64000 (the game's LAN setting).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

string version = args.Length > 0 ? args[0] : Gamedata.kVersion;
int port = args.Length > 1 ? int.Parse(args[1]) : 23480;
var profiles = new ConcurrentDictionary<string, (int time, int exp)>();
var hosts = new ConcurrentDictionary<TcpClient, string>();

foreach (int masterPort in new[] { 23466, 64000 })
{
    var master = new TcpListener(IPAddress.Loopback, masterPort);
    master.Start();
    _ = Task.Run(async () =>
    {
        while (true)
        {
            var client = await master.AcceptTcpClientAsync();
            _ = Task.Run(() => Master(client));
        }
    });
}

var web = new HttpListener();
web.Prefixes.Add($"http://127.0.0.1:{port}/");
web.Start();
Console.WriteLine($"ranks service on http://127.0.0.1:{port}/ (version {version}), master server on 23466 and 64000");
while (true)
{
    var context = await web.GetContextAsync();
    var request = context.Request;
    string answer;
    switch (request.Url.AbsolutePath)
    {
        case "/version":
            answer = request.QueryString["v"] == version ? "ok" : $"http://127.0.0.1:{port}/download/{version}";
            break;
        case "/ranks":
            var order = request.QueryString["order"] == "exp"
                ? profiles.OrderByDescending(p => p.Value.exp).ThenByDescending(p => p.Value.time)
                : profiles.OrderByDescending(p => p.Value.time).ThenByDescending(p => p.Value.exp);
            answer = string.Join("\n", order.Select(p => $"{p.Key} {p.Value.time} {p.Value.exp}"));
            break;
        case "/upload" when request.HttpMethod == "POST":
            var form = System.Web.HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
            profiles[form["name"]] = (int.Parse(form["time"]), int.Parse(form["exp"]));
            Console.WriteLine($"uploaded {form["name"]} {form["time"]} {form["exp"]}");
            answer = "ok";
            break;
        default:
            context.Response.StatusCode = 404;
            answer = "not found";
            break;
    }
    var body = Encoding.UTF8.GetBytes(answer);
    context.Response.OutputStream.Write(body);
    context.Response.Close();
}

// One connection of the master server: "REGISTER type port players name" keeps a host listed until
// its connection closes; "LIST type" answers "ip port players name" lines and an empty line.
void Master(TcpClient client)
{
    var ip = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
    try
    {
        using var reader = new StreamReader(client.GetStream());
        var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            var words = line.Split(' ', 5);
            if (words[0] == "REGISTER" && words.Length == 5)
                hosts[client] = $"{words[1]} {ip} {words[2]} {words[3]} {words[4]}";
            else if (words[0] == "LIST" && words.Length == 2)
            {
                foreach (var host in hosts.Values.Where(h => h.StartsWith(words[1] + " ")))
                    writer.WriteLine(host.Substring(words[1].Length + 1));
                writer.WriteLine();
            }
        }
    }
    catch (IOException) { }
    hosts.TryRemove(client, out _);
    client.Close();
}
