// Stand-in for the game server: a plain HTTP server on 127.0.0.1.
// Each request's body is "ato=" + the game's ElneZa encoding of the fields joined by "` " (the Base64
// is not URL-escaped, so a '+' stays a '+'). The server decodes it, splits the fields, finds the
// handler by the last two parts of the path ("login/check_version.php", whatever the prefix), and
// answers plain UTF-8 text in the format the client parses (the house-ad images are served as files).
// Unknown paths get 404 "unknown_request".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using GalroVo;

namespace GameServerStandIn
{
    public class GameServer
    {
        public const string UnknownRequest = "unknown_request";

        // Settings (command line --version, --maintenance).
        public string Version = "1.7.2";
        public long MaintenanceTime;

        public World World = new World();

        // Where each request is written; null for silence.
        public TextWriter Log = Console.Out;

        private readonly Dictionary<string, Func<string[], string>> handlers =
            new Dictionary<string, Func<string[], string>>(StringComparer.Ordinal);
        private readonly Dictionary<string, Func<byte[]>> files =
            new Dictionary<string, Func<byte[]>>(StringComparer.Ordinal);
        private HttpListener listener;
        private Thread loop;

        public GameServer(int port)
        {
            Port = port;
            LoginPaths.Register(this);
            LoadPaths.Register(this);
            FuelPaths.Register(this);
            SellPaths.Register(this);
            HistoryPaths.Register(this);
            AlarmPaths.Register(this);
            AdPaths.Register(this);
            SocialPaths.Register(this);
            AirportPaths.Register(this);
            RoutePaths.Register(this);
            TurnPaths.Register(this);
            PlanePaths.Register(this);
        }

        public int Port { get; private set; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        // The prefix the client puts before each php path (Global.IP).
        public string GameUrl
        {
            get { return Url + "AT_Online2/"; }
        }

        // Adds or replaces the handler of one path, e.g. "login/check_version.php".
        public void Map(string path, Func<string[], string> handler)
        {
            handlers[Key(path)] = handler;
        }

        // Adds a binary file served at one path, e.g. "Moregames/game1.png".
        public void MapFile(string path, Func<byte[]> file)
        {
            files[Key(path)] = file;
        }

        // The reply to a decoded request body, or null for an unknown path. Runs under World.Sync.
        public string Answer(string path, string decoded)
        {
            Func<string[], string> handler;
            if (!handlers.TryGetValue(Key(path), out handler))
            {
                return null;
            }
            lock (World.Sync)
            {
                World.CatchUp();
                return handler(Split(decoded));
            }
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            loop = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
            loop.Start();
        }

        public void Stop()
        {
            if (listener == null)
            {
                return;
            }
            HttpListener l = listener;
            listener = null;
            try
            {
                l.Stop();
                l.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            loop.Join(2000);
        }

        // ---- wire helpers -----------------------------------------------------------------

        // "http://host/AT_Online2/login/x.php" or "/login/x.php" → "login/x.php".
        public static string Key(string path)
        {
            string p = path.Trim('/');
            int last = p.LastIndexOf('/');
            if (last < 0)
            {
                return p;
            }
            int before = p.LastIndexOf('/', last - 1);
            return p.Substring(before + 1);
        }

        // The decoded fields; an empty body gives no fields.
        public static string[] Split(string decoded)
        {
            if (string.IsNullOrEmpty(decoded))
            {
                return new string[0];
            }
            return decoded.Split(new[] { Reply.Separator }, StringSplitOptions.None);
        }

        // The text of a raw form body: the ElneZa-decoded "ato" value, or the raw body when there is none
        // (the house-ad requests send "moregames=..." in the clear).
        public static string DecodeBody(string raw)
        {
            foreach (string pair in raw.Split('&'))
            {
                if (pair.StartsWith("ato=", StringComparison.Ordinal))
                {
                    string value = pair.Substring(4);
                    return value.Length == 0 ? "" : ElneZa.Decode(value);
                }
            }
            return raw;
        }

        // ---- HTTP -------------------------------------------------------------------------

        private void Listen()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = l.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            string path = Key(ctx.Request.Url.AbsolutePath);
            int status = 200;
            string reply;
            string decoded = "";
            try
            {
                string raw;
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    raw = reader.ReadToEnd();
                }
                decoded = DecodeBody(raw);
                Func<byte[]> file;
                if (files.TryGetValue(path, out file))
                {
                    Write(ctx.Request.HttpMethod + " " + path + " => file");
                    Send(ctx, 200, "image/png", file());
                    return;
                }
                reply = Answer(path, decoded);
                if (reply == null)
                {
                    status = 404;
                    reply = UnknownRequest;
                }
            }
            catch (Exception e)
            {
                status = 500;
                reply = "server_error";
                Write("error in " + path + ": " + e);
            }

            Write(ctx.Request.HttpMethod + " " + path + ": " + string.Join(" | ", Split(decoded)) + " => " + Shorten(reply)
                + (status != 200 ? " (" + status + ")" : ""));

            Send(ctx, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(reply));
        }

        private static void Send(HttpListenerContext ctx, int status, string type, byte[] bytes)
        {
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        private void Write(string line)
        {
            TextWriter log = Log;
            if (log != null)
            {
                lock (log)
                {
                    log.WriteLine(line);
                    log.Flush();
                }
            }
        }

        private static string Shorten(string reply)
        {
            if (reply.Length <= 120)
            {
                return reply;
            }
            int n = Split(reply).Length;
            return "[" + n + " fields] " + reply.Substring(0, 60) + " ... " + reply.Substring(reply.Length - 30);
        }
    }
}
