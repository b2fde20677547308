// Stand-in for the game's server (the QUADARIO client-server backend): answers the game client's requests on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // Wire format: the client POSTs the request's data as JSON (or nothing) to /<Controller>/<action>; the answer is a
    // JSON array of messages: the answer to the request itself, then the commands the server sends back. A message's
    // Data is JSON text (or null) that the client reads into its [ResponseHandler] method's parameter.
    public class ServerMessage
    {
        public string Controller;
        public string Action;
        public string Data;
    }

    public class StandInServer : IDisposable
    {
        // A blank 1x1 PNG: the icons it serves when no content folder has them.
        const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";
        static readonly string[][] Games =
        {
            new[] { "turnip", "The Turnip", "new" },
            new[] { "bears", "Three\\Bears", "free" },
            new[] { "gingerbread", "Gingerbread Man", "soon" },
        };

        public int MenuShowsBeforeRate = 3;   // RateApp/show goes with the Nth MainMenu/show (again N shows after "Later")
        public int MenuShowsPerAdvert = 2;    // Advert/showOtherGames goes with every Nth MainMenu/show (0: never)
        public bool UseYoutubePlayer;
        public readonly List<string> DamagedContent = new List<string>();   // content paths served with a wrong byte (their CRC32 fails)
        public readonly List<string> Requests = new List<string>();
        public readonly StandInStore Store = new StandInStore();

        readonly HttpListener m_listener = new HttpListener();
        readonly Dictionary<string, byte[]> m_content = new Dictionary<string, byte[]>();
        readonly List<string[]> m_games = new List<string[]>(Games);
        int m_menuShows;
        int m_rateShownAt = -1;
        bool m_rateDone;

        public StandInServer(int port, string contentDir = null)
        {
            Port = port;
            var icons = contentDir == null ? null : Path.Combine(contentDir, "icons");
            if (icons != null && Directory.Exists(icons))
            {
                // beside the three games, a game for each other icon: its uid and title are the file's name
                var files = Directory.GetFiles(icons, "*.png");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (var file in files)
                {
                    var uid = Path.GetFileNameWithoutExtension(file);
                    if (!m_games.Exists(game => game[0] == uid)) m_games.Add(new[] { uid, uid, "none" });
                }
            }
            foreach (var game in m_games)
            {
                var path = "icons/" + game[0] + ".png";
                var file = contentDir == null ? null : Path.Combine(contentDir, path);
                m_content[path] = file != null && File.Exists(file) ? File.ReadAllBytes(file) : Convert.FromBase64String(BlankPng);
            }
        }

        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }
        public event Action<string> RequestHandled;

        public void Start()
        {
            m_listener.Prefixes.Add(Url + "/");
            m_listener.Start();
            Task.Run(Loop);
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        async Task Loop()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await m_listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath.Trim('/');
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                byte[] bytes;
                var status = 200;
                if (Store.Serves(path))
                    bytes = Store.Answer(path, context.Request.QueryString, response, out status);
                else if (path == "ping" || path.StartsWith("store/"))
                    bytes = Encoding.UTF8.GetBytes(path == "ping" ? "ok" : "<html><body>" + path + "</body></html>");
                else if (path.StartsWith("content/"))
                {
                    status = m_content.TryGetValue(path.Substring(8), out bytes) ? 200 : 404;
                    if (bytes != null && DamagedContent.Contains(path.Substring(8)))
                    {
                        bytes = (byte[])bytes.Clone();
                        bytes[bytes.Length - 1] ^= 0xFF;
                    }
                }
                else
                {
                    var messages = Answer(path, body);
                    status = messages == null ? 404 : 200;
                    bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(messages ?? new List<ServerMessage>()));
                }
                var line = string.Format("{0} /{1} {2} -> {3}", context.Request.HttpMethod, path, body, status);
                lock (Requests) Requests.Add(line);
                if (RequestHandled != null) RequestHandled(line);
                response.StatusCode = status;
                if (bytes != null) response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            finally
            {
                response.Close();
            }
        }

        List<ServerMessage> Answer(string path, string body)
        {
            var parts = path.Split('/');
            if (parts.Length != 2) return null;
            var answer = new List<ServerMessage> { new ServerMessage { Controller = parts[0], Action = parts[1] } };
            lock (m_content)
            {
                switch (path)
                {
                    case "OtherGames/refreshGamesList":
                        answer[0].Data = JsonConvert.SerializeObject(GamesList());
                        break;
                    case "Settings/get":
                        answer[0].Data = JsonConvert.SerializeObject(new { UseYoutubePlayer, RateUrl = Url + "/store/rate", YoutubeAdId = "kids-ad" });
                        break;
                    case "RateApp/rateChoice":
                        var choice = string.IsNullOrEmpty(body) ? null : (string)JObject.Parse(body)["Value"];
                        m_rateDone = choice != "Later";
                        m_rateShownAt = m_menuShows;
                        break;
                    case "MainMenu/show":
                        m_menuShows++;
                        if (!m_rateDone && MenuShowsBeforeRate > 0 && m_menuShows - Math.Max(m_rateShownAt, 0) == MenuShowsBeforeRate)
                        {
                            m_rateShownAt = m_menuShows;
                            answer.Add(new ServerMessage { Controller = "RateApp", Action = "show" });
                        }
                        else if (MenuShowsPerAdvert > 0 && m_menuShows % MenuShowsPerAdvert == 0)
                            answer.Add(new ServerMessage { Controller = "Advert", Action = "showOtherGames" });
                        break;
                    default:
                        return null;
                }
            }
            return answer;
        }

        List<object> GamesList()
        {
            var games = new List<object>();
            foreach (var game in m_games)
            {
                var path = "icons/" + game[0] + ".png";
                games.Add(new
                {
                    Uid = game[0], Url = Url + "/store/" + game[0], Title = game[1], StoreId = game[0], Status = game[2],
                    Image = new { Path = path, Crc32 = Crc32.Compute(m_content[path]) },
                });
            }
            return games;
        }
    }
}
