// Stand-in for the Unity player: starts at scene Intro, then reads one command a line, typed or
// piped. Without --server it starts the stand-in server (stubs/DeliveryServer) on a free loopback port.
using System;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length) Runtime.DataPath = args[++i];
                else if (args[i] == "--log") Runtime.LogSink = Console.WriteLine;
                else { Console.Error.WriteLine("usage: Player [--server URL] [--data DIR] [--log]"); return 2; }
            }
            if (server == null) server = DeliveryServer.Server.Start();
            if (!server.EndsWith("/")) server += "/";
            Shell.UseServer(server);
            Runtime.Scripts = new[] { typeof(LoadingLogo).Assembly, typeof(UploadAndDownloadCaller).Assembly };
            Runtime.UrlOpened = url => Console.WriteLine("OpenURL " + url);
            Console.WriteLine("server " + server);

            Shell shell = new Shell(Console.Out);
            if (!shell.Run("scene Intro")) return 0;
            string line;
            while ((line = Console.ReadLine()) != null)
                if (!shell.Run(line)) break;
            return 0;
        }
    }
}
