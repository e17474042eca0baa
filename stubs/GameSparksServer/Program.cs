// A plain stand-in for the GameSparks backend (a game's server), written for this project from the
// game's requests. The console start: listens at the setting GAMESPARKS_URL (default
// http://127.0.0.1:5180/) until Ctrl+C or until the process is ended.
using System;
using System.Threading;

namespace GameSparksServer
{
    public static class Program
    {
        public static void Main()
        {
            string url = Environment.GetEnvironmentVariable("GAMESPARKS_URL");
            if (string.IsNullOrEmpty(url))
            {
                url = "http://127.0.0.1:5180/";
            }
            var stop = new ManualResetEventSlim();
            using (var backend = new GameSparksBackend(url))
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
                backend.Start();
                Console.WriteLine("GameSparks backend stand-in listening on " + backend.Url);
                stop.Wait();
            }
        }
    }
}
