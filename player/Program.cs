/*
 * Parses the arguments into GameOptions, can start a products server on the stub files in the
 * repository, then starts the game and feeds it one command per line from a file or standard
 * input. A failing command prints "! " and its message, and the loop goes on. Bad arguments exit
 * with 2, otherwise the exit code is 0.
 */
using System;
using System.IO;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The start: loads level 0 and runs frames while it reads one command a line from standard input
    /// or from the file named as an argument.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new GameOptions();
            string commandFile = null;
            bool serveProducts = false;
            const string usage = "usage: [--version Google_Global|Google_SE|iOS_SE] [--scene legacy] [--data DIR] [--products-server] [--products-url URL] [FILE]";
            for (int i = 0; i < args.Length; i++)
            {
                // A flag is known if it is --products-server, or if it has a following value and
                // is --scene legacy, --data, --products-url, or --version with a ProductVersion
                // other than iOS_Global.
                bool known = args[i] == "--products-server" || i + 1 < args.Length && (args[i] == "--scene" && args[i + 1] == "legacy" || args[i] == "--data" || args[i] == "--products-url"
                    || args[i] == "--version" && Enum.TryParse(args[i + 1], out ProductVersion v) && v != ProductVersion.iOS_Global);
                // A flag must be known; a plain argument must be an existing file, and only one
                // file is allowed.
                if (args[i].StartsWith("--") ? !known : commandFile != null || !File.Exists(args[i]))
                {
                    Console.Error.WriteLine(usage);
                    return 2;
                }
                switch (args[i])
                {
                    case "--version":
                        // The ++i consumes the value; it exists, because the check above needed i
                        // + 1 in range.
                        options.Version = (ProductVersion)Enum.Parse(typeof(ProductVersion), args[++i]);
                        break;
                    case "--scene": options.Scene = args[++i]; break;
                    case "--data": options.DataPath = args[++i]; break;
                    case "--products-url": options.ProductsUrl = args[++i]; break;
                    case "--products-server": serveProducts = true; break;
                    default: commandFile = args[i]; break;
                }
            }
            // The server is built with the products URL and the stubs files directory before the
            // game starts.
            if (serveProducts) new ProductsServer(options.ProductsUrl, Path.Combine(Game.RepoRoot(), "stubs", "ProductsServer", "files"));
            Game game = Game.Start(options);
            TextReader input = commandFile == null ? Console.In : new StreamReader(commandFile);
            string line;
            // Quit is checked before each read, so no further lines are read once the game asks to
            // quit.
            while (!game.Quit && (line = input.ReadLine()) != null)
            {
                // A throwing command ends only its own line, not the run.
                try { game.Execute(line); }
                catch (Exception ex) { Console.WriteLine("! " + ex.Message); }
            }
            return 0;
        }
    }
}
