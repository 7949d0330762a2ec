/*
 * Stand-in for the game's server (its own HTTP back end, which is not part of src/): a console
 * program on HttpListener at http://127.0.0.1:<port>/. Every request is `POST /<endpoint>` with the
 * JSON that Server.Request sends; the reply is the JSON that the client's response classes read, or
 * a literal the client handles ("version"). State lives in memory only: accounts, guilds, chat and
 * arena (Accounts.cs, Guilds.cs). One line per request goes to standard output.
 *
 * Usage: GameServer <port> [minimum client version]
 *   port                      where to listen on 127.0.0.1, e.g. 5080
 *   minimum client version    e.g. 2.0.0: a "settings" request whose Version is older gets the
 *                             reply "version". Without it the environment variable
 *                             GAMESERVER_MIN_VERSION is read; unset, every version is accepted.
 *   GAMESERVER_SEASON_SECONDS length of an arena season in seconds (default 604800, a week).
 *   GAMESERVER_ROTATION_SECONDS time between arena group rotations in seconds (default 3600).
 * The "settings" reply is settings.json beside the program (the JSON of AppSettings.SettingsGlobal).
 * Tests may run it in-process: new Server(port) { MinVersion = ... }.Start(), then Stop().
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.WriteLine("usage: GameServer <port> [minimum client version]");
                return 2;
            }
            Server server = new Server(port);
            server.MinVersion = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAMESERVER_MIN_VERSION");
            int season;
            if (int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_SEASON_SECONDS"), out season) && season > 0)
            {
                server.SeasonSeconds = season;
            }
            int rotation;
            if (int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_ROTATION_SECONDS"), out rotation) && rotation > 0)
            {
                server.RotationSeconds = rotation;
            }
            try
            {
                server.Start();
            }
            catch (HttpListenerException e)
            {
                Console.WriteLine("cannot listen on port " + port + ": " + e.Message);
                return 1;
            }
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/" +
                (string.IsNullOrEmpty(server.MinVersion) ? string.Empty : " (minimum client version " + server.MinVersion + ")"));
            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            quit.WaitOne();
            server.Stop();
            return 0;
        }
    }

    /// <summary>
    /// The listener and the request dispatch. Requests are handled one at a time on the listener's
    /// thread, so the in-memory state needs no locks.
    /// </summary>
    public partial class Server
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>Clients older than this get "version" from "settings"; null or empty: none.</summary>
        public string MinVersion;
        public string SettingsPath = Path.Combine(AppContext.BaseDirectory, "settings.json");
        public int SeasonSeconds = 604800;
        public int RotationSeconds = 3600;

        readonly HttpListener listener = new HttpListener();
        readonly DateTime started = DateTime.UtcNow;
        Thread thread;

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public Server(int port)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Serve(context);
            }
        }

        void Serve(HttpListenerContext context)
        {
            string endpoint = context.Request.Url.AbsolutePath.Trim('/');
            int status = 200;
            string reply;
            try
            {
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                if (context.Request.HttpMethod != "POST")
                {
                    status = 405;
                    reply = "error";
                }
                else
                {
                    JsonObject request = body.Trim().Length == 0 ? new JsonObject() : JsonNode.Parse(body) as JsonObject;
                    if (request == null)
                    {
                        throw new JsonException("the body is not a JSON object");
                    }
                    reply = Dispatch(endpoint, request);
                    if (reply == null)
                    {
                        status = 404;
                        reply = "error";
                    }
                }
            }
            catch (JsonException e)
            {
                status = 400;
                reply = "error";
                Console.WriteLine("  bad JSON: " + e.Message);
            }
            catch (Exception e)
            {
                status = 500;
                reply = "error";
                Console.WriteLine("  " + e);
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.StatusCode = status;
                context.Response.ContentType = reply.StartsWith("{") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("  reply not sent: " + e.Message);
            }
            string shown = reply.Length > 90 ? reply.Substring(0, 90).Replace('\n', ' ') + "... (" + reply.Length + " chars)" : reply;
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + " " + context.Request.HttpMethod + " /" + endpoint + " -> " + status + " " + shown);
        }

        string Dispatch(string endpoint, JsonObject q)
        {
            switch (endpoint)
            {
                case "settings": return Settings(q);
                case "getchar": return GetChar(q);
                case "createchar": return CreateChar(q);
                case "adddata": return AddData(q);
                case "contentshop": return ContentShop(q);
                case "getchatmessages": return GetChatMessages(q);
                case "sendchatmessages": return SendChatMessages(q);
                case "getarena": return GetArena(q);
                case "getarenaopponent": return GetArenaOpponent(q);
                case "getguild": return GetGuild(q);
                case "findguild": return FindGuild(q);
                case "guildsranking": return GuildsRanking(q);
                case "guildmembers": return GuildMembers(q);
                case "guildmembersrequests": return GuildMembersRequests(q);
                case "guildimprovedata": return GuildImproveData(q);
                case "guildsendcoins": return GuildSendCoins(q);
                case "guildjoin": return GuildJoin(q);
                case "guildleave": return GuildLeave(q);
                case "guildcreate": return GuildCreate(q);
                case "guildkickvote": return GuildKickVote(q);
                case "guildsavesettings": return GuildSaveSettings(q);
                case "guildacceptmemberreq": return GuildAcceptMemberReq(q);
                default: return null;
            }
        }

        /// <summary>
        /// {Version, ClientType} -> settings.json as it is, or "version" for a client older than
        /// MinVersion.
        /// </summary>
        string Settings(JsonObject q)
        {
            if (!string.IsNullOrEmpty(MinVersion) && CompareVersions(Str(q, "Version"), MinVersion) < 0)
            {
                return "version";
            }
            return File.ReadAllText(SettingsPath);
        }

        /// <summary>Compares dotted numeric versions part by part; missing or bad parts count 0.</summary>
        static int CompareVersions(string a, string b)
        {
            string[] pa = (a ?? string.Empty).Split('.');
            string[] pb = (b ?? string.Empty).Split('.');
            for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
            {
                int x = 0, y = 0;
                if (i < pa.Length) int.TryParse(pa[i], out x);
                if (i < pb.Length) int.TryParse(pb[i], out y);
                if (x != y) return x.CompareTo(y);
            }
            return 0;
        }

        // JSON helpers: the client's JsonUtility writes numbers, bools and strings; read leniently.

        static string Str(JsonObject o, string key)
        {
            JsonNode n = o[key];
            if (n == null) return null;
            string s;
            if (n is JsonValue v && v.TryGetValue(out s)) return s;
            return n.ToJsonString();
        }

        static int Int(JsonObject o, string key)
        {
            JsonValue v = o[key] as JsonValue;
            if (v == null) return 0;
            int i; long l; double d; string s; bool b;
            if (v.TryGetValue(out i)) return i;
            if (v.TryGetValue(out l)) return (int)l;
            if (v.TryGetValue(out d)) return (int)d;
            if (v.TryGetValue(out s) && int.TryParse(s, out i)) return i;
            if (v.TryGetValue(out b)) return b ? 1 : 0;
            return 0;
        }

        static bool Bool(JsonObject o, string key)
        {
            JsonValue v = o[key] as JsonValue;
            if (v == null) return false;
            bool b; string s;
            if (v.TryGetValue(out b)) return b;
            if (v.TryGetValue(out s)) return s == "true" || s == "True" || s == "1";
            return Int(o, key) != 0;
        }

        /// <summary>A nested object, given as an object or as a JSON string; a detached copy.</summary>
        static JsonObject Obj(JsonObject o, string key)
        {
            JsonNode n = o[key];
            if (n is JsonObject) return (JsonObject)n.DeepClone();
            string s;
            if (n is JsonValue v && v.TryGetValue(out s))
            {
                try
                {
                    return JsonNode.Parse(s) as JsonObject;
                }
                catch (JsonException)
                {
                    return null;
                }
            }
            return null;
        }

        static string Json(JsonNode n)
        {
            return n.ToJsonString(JsonOptions);
        }

        static string Code(int responseCode)
        {
            return Json(new JsonObject { ["ResponseCode"] = responseCode });
        }

        static string Stamp(DateTime t)
        {
            return t.ToString(DateFormat, CultureInfo.InvariantCulture);
        }
    }
}
