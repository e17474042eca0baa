using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// `dotnet run --project host -- --data DIR`: starts the game in the data folder DIR and plays
    /// the commands read from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var index = Array.IndexOf(args, "--data");
            if (index < 0 || index + 1 >= args.Length)
            {
                Console.Error.WriteLine("usage: Host --data DIR");
                return 2;
            }

            var game = new Game(Path.GetFullPath(args[index + 1]), Console.Out);
            string line;
            while ((line = Console.In.ReadLine()) != null && game.Execute(line))
            {
            }
            return 0;
        }
    }
}
