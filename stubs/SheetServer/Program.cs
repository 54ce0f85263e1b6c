// Stand-in for the published spreadsheet: console entry point of the sheet server.
using System;
using System.IO;
using System.Threading;

namespace SheetServer
{
    internal static class Program
    {
        /// <summary>dotnet run --project stubs/SheetServer -- FOLDER [PORT]</summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: SheetServer <folder with N.tsv files> [port (default 8765)]");
                return 1;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 8765;
            using var server = Server.Start(args[0], port);
            Console.WriteLine("SheetServer serving " + Path.GetFullPath(args[0]) + " on " + server.Url + "/ (GET ...?gid=N -> N.tsv); Ctrl+C stops");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
