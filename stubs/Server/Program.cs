// Stand-in for the game's back end, which cannot be had: starts GameServer on this machine until it is stopped.
// dotnet run --project stubs/Server [repoRoot] [port]
using System;
using System.IO;
using System.Threading;

namespace ServerStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            string root = args.Length > 0 ? args[0] : FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory);
            var server = new GameServer(root, args.Length > 1 ? int.Parse(args[1]) : 0);
            server.Start();
            Console.WriteLine("Game server stand-in on " + server.Url + " (Ctrl+C stops it)");
            Thread.Sleep(Timeout.Infinite);
        }

        // The nearest folder above that holds the workspace settings.
        static string FindRoot(string folder)
        {
            for (var dir = new DirectoryInfo(folder); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Assets", "StreamingAssets", "workspace_settings.json")))
                    return dir.FullName;
            return null;
        }
    }
}
