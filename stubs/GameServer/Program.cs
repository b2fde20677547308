// Stand-in for the game's server: the console program that runs StandInServer until Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = 8090;
            string contentDir = null;
            int rateAfter = -1, advertEvery = -1;
            var youtube = false;
            var damaged = new System.Collections.Generic.List<string>();
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--content": contentDir = args[++i]; break;
                    case "--rate-after": rateAfter = int.Parse(args[++i]); break;
                    case "--advert-every": advertEvery = int.Parse(args[++i]); break;
                    case "--youtube-player": youtube = true; break;
                    case "--damage": damaged.Add(args[++i]); break;
                    default:
                        Console.Error.WriteLine("usage: GameServer [--port N] [--content DIR] [--rate-after N] [--advert-every N] [--youtube-player] [--damage CONTENT-PATH]");
                        return 2;
                }
            }

            using (var server = new StandInServer(port, contentDir))
            {
                if (rateAfter >= 0) server.MenuShowsBeforeRate = rateAfter;
                if (advertEvery >= 0) server.MenuShowsPerAdvert = advertEvery;
                server.UseYoutubePlayer = youtube;
                server.DamagedContent.AddRange(damaged);
                server.RequestHandled += Console.WriteLine;
                server.Start();
                Console.WriteLine("Game server stand-in on {0} (Ctrl+C stops it)", server.Url);
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
