// Stand-in for the game's servers, which cannot be had here: the web API (sign-in, SMS code, profile,
// config, pushes) and the game server, speaking the peer stand-in's wire format. Replies come from
// data.json; every request is printed. Not the real servers' code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Protocol;
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class StandInServer
{
    public JObject Data;
    public readonly List<string> Log = new List<string>();
    public readonly Dictionary<string, string> SmsCodes = new Dictionary<string, string>();
    public readonly int ApiPort, GamePort;
    readonly List<TcpClient> clients = new List<TcpClient>();
    readonly HttpListener http = new HttpListener();
    readonly TcpListener game;

    public StandInServer(JObject data, int apiPort, int gamePort)
    {
        Data = data;
        ApiPort = apiPort;
        GamePort = gamePort;
        PhotonPeer.RegisterType(typeof(ObjectId), (byte)HopeProtocol.CustomTypeCodes.ObjectId, HopeProtocol.SerializeObjectId, HopeProtocol.DeserializeObjectId);
        PhotonPeer.RegisterType(typeof(DateTime), (byte)HopeProtocol.CustomTypeCodes.DateTime, CustomProtocol.SerializeDateTime, CustomProtocol.DeserializeDateTime);
        http.Prefixes.Add($"http://127.0.0.1:{apiPort}/");
        http.Start();
        game = new TcpListener(IPAddress.Loopback, gamePort);
        game.Start();
        Task.Run(ServeApi);
        Task.Run(ServeGame);
        Print($"web API on http://127.0.0.1:{apiPort}, game server on 127.0.0.1:{gamePort}");
    }

    void Print(string line)
    {
        lock (Log) Log.Add(line);
        Console.WriteLine(line);
    }

    public bool Saw(string text)
    {
        lock (Log) return Log.Any(l => l.Contains(text));
    }

    // ---- game server ----

    async Task ServeGame()
    {
        while (true)
        {
            var client = await game.AcceptTcpClientAsync();
            lock (clients) clients.Add(client);
            new Thread(() => ServeClient(client)) { IsBackground = true }.Start();
        }
    }

    void ServeClient(TcpClient client)
    {
        try
        {
            WireMessage request;
            while ((request = WireMessage.Read(client.GetStream())) != null)
            {
                var parameters = request.Parameters;
                var key = ((OperationCode)request.Code).ToString();
                if (request.Code == (byte)OperationCode.OperationEvent && parameters.TryGetValue((byte)ParameterCode.OperationEventCode, out var sub))
                {
                    key = Enum.IsDefined(typeof(OperationEventCode), sub) ? ((OperationEventCode)(short)sub).ToString() : sub.ToString();
                    parameters.Remove((byte)ParameterCode.OperationEventCode);
                }
                Print($"[game] {key} {Show(parameters)}".TrimEnd());
                Send(key, new[] { client });
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
        }
        lock (clients) clients.Remove(client);
    }

    static string Show(object v) => v switch
    {
        null => "null",
        IDictionary d => string.Join(" ", d.Keys.Cast<object>().Select(k => $"{k}={Show(d[k])}")),
        IList l when !(v is string) => "[" + string.Join(", ", l.Cast<object>().Select(Show)) + "]",
        _ => v.ToString(),
    };

    /// <summary>Sends the replies scripted under key; the count sent.</summary>
    public int Send(string key, IEnumerable<TcpClient> to)
    {
        if (!(Data["game"]?[key] is JArray replies)) return 0;
        var sent = 0;
        foreach (JObject reply in replies)
        {
            var message = new WireMessage { Kind = WireMessage.Event, Parameters = reply["params"] is JObject p ? Dictionary(p) : new Dictionary<byte, object>() };
            if (reply["response"] != null)
            {
                message.Kind = WireMessage.Response;
                message.Code = (byte)Enum.Parse<OperationCode>((string)reply["response"]);
                message.ReturnCode = (short)Enum.Parse<ReturnCode>((string)reply["return"] ?? "Ok");
                message.DebugMessage = (string)reply["message"];
            }
            else if (reply["event"] != null)
            {
                message.Code = (byte)Enum.Parse<EventCode>((string)reply["event"]);
            }
            else
            {
                message.Code = (byte)EventCode.SubEvent;
                message.Parameters[(byte)ParameterCode.Code] = (short)Enum.Parse<SubEventCode>((string)reply["sub"]);
            }
            var bytes = message.ToBytes();
            foreach (var client in to)
            {
                try
                {
                    lock (client) client.GetStream().Write(bytes);
                    sent++;
                }
                catch (Exception e) when (e is IOException || e is InvalidOperationException)
                {
                }
            }
        }
        return sent;
    }

    static Dictionary<byte, object> Dictionary(JObject o) => o.Properties().ToDictionary(p => byte.Parse(p.Name), p => Value(p.Value));

    /// <summary>
    /// JSON string, bool and number are string, bool and int; {"byte":n}, {"short":n}, {"long":n},
    /// {"float":x}, {"ObjectId":"hex"}, {"DateTime":"iso"} are typed; arrays and {"list":[..]} are
    /// lists; other objects and {"dict":{..}} are dictionaries keyed by byte.
    /// </summary>
    static object Value(JToken t)
    {
        switch (t.Type)
        {
            case JTokenType.Null: return null;
            case JTokenType.Boolean: return (bool)t;
            case JTokenType.Integer: return (int)t;
            case JTokenType.Float: return (double)t;
            case JTokenType.Array: return t.Select(Value).ToArray();
            case JTokenType.Object:
                var o = (JObject)t;
                var only = o.Count == 1 ? o.Properties().First() : null;
                switch (only?.Name)
                {
                    case "byte": return (byte)only.Value;
                    case "short": return (short)only.Value;
                    case "long": return (long)only.Value;
                    case "float": return (float)only.Value;
                    case "ObjectId": return ObjectId.Parse((string)only.Value);
                    case "DateTime": return only.Value.ToObject<DateTime>();
                    case "list": return Value(only.Value);
                    case "dict": return Dictionary((JObject)only.Value);
                    default: return Dictionary(o);
                }
            default: return (string)t;
        }
    }

    // ---- web API ----

    async Task ServeApi()
    {
        while (http.IsListening)
        {
            var context = await http.GetContextAsync();
            _ = Task.Run(() =>
            {
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Reply(context, 500, new { errors = new[] { new { code = "server_error", detail = new[] { e.Message } } } });
                }
            });
        }
    }

    static void Reply(HttpListenerContext context, int status, object body)
    {
        var bytes = Encoding.UTF8.GetBytes(body as string ?? JsonConvert.SerializeObject(body));
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    static object Invalid(string detail) => new { errors = new[] { new { code = "validation_error", detail = new[] { detail } } } };

    object SignedIn() => new { data = new { type = "users", id = (string)Data["user"]["id"], attributes = new { access_token = (string)Data["user"]["token"] } } };

    void Answer(HttpListenerContext context)
    {
        var path = context.Request.Url.AbsolutePath;
        var body = new StreamReader(context.Request.InputStream).ReadToEnd();
        Print($"[api] {context.Request.HttpMethod} {context.Request.Url.PathAndQuery} {body}".TrimEnd());
        var form = body.Length > 0 ? JObject.Parse(body)["data"]?["attributes"] : null;
        var user = (JObject)Data["user"];
        var mobile = (string)form?["mobile"];
        switch (path)
        {
            case "/api/loginV2":
                if ((string)form?["username"] == (string)user["username"] && (string)form?["password"] == (string)user["password"]) Reply(context, 200, SignedIn());
                else Reply(context, 422, Invalid("用户名或密码错误"));
                return;
            case "/api/sms/send":
                if (string.IsNullOrEmpty(mobile))
                {
                    Reply(context, 422, Invalid("手机号码不能为空"));
                    return;
                }
                var code = Random.Shared.Next(100000, 1000000).ToString();
                lock (SmsCodes) SmsCodes[mobile] = code;
                Print($"[api] SMS code for {mobile}: {code}");
                Reply(context, 200, new { data = new { attributes = new { mobile } } });
                return;
            case "/api/sms/verify":
                string expected;
                lock (SmsCodes) SmsCodes.TryGetValue(mobile ?? "", out expected);
                if (string.IsNullOrEmpty(mobile)) Reply(context, 422, Invalid("手机号码不能为空"));
                else if (expected == null || (string)form["code"] != expected || mobile != (string)user["mobile"]) Reply(context, 422, Invalid("验证码错误"));
                else Reply(context, 200, SignedIn());
                return;
            case "/api/user/update/channel":
                Reply(context, 200, new { data = new { attributes = new { user_id = context.Request.QueryString["user_id"], source = context.Request.QueryString["source"] } } });
                return;
            case "/api/config/read":
                Reply(context, 200, Data["config"]?[context.Request.QueryString["id"] ?? ""]?.ToString() ?? "null");
                return;
        }
        if (path == "/api/" + (string)Data["profileRoute"])
        {
            if (context.Request.Headers["Authorization"] != "Bearer " + (string)user["token"])
            {
                Reply(context, 401, new { errors = new[] { new { code = "unauthenticated" } } });
                return;
            }
            var profile = (JObject)Data["profile"].DeepClone();
            profile["server_id"] = GamePort.ToString();
            Reply(context, 200, new JObject { ["data"] = new JObject { ["type"] = "users", ["id"] = user["id"], ["attributes"] = profile } }.ToString());
            return;
        }
        if (path.StartsWith("/push/") && context.Request.HttpMethod == "POST")
        {
            TcpClient[] all;
            lock (clients) all = clients.ToArray();
            Reply(context, 200, new { sent = Send(Uri.UnescapeDataString(path.Substring(6)), all) });
            return;
        }
        Reply(context, 404, new { errors = new[] { new { code = "not_found" } } });
    }
}
