// Starts one of the stand-ins: TagServices tagging|server <tags.json> <port>
using System;
using System.Threading;

namespace TagServices
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3 || (args[0] != "tagging" && args[0] != "server") || !int.TryParse(args[2], out var port))
            {
                Console.Error.WriteLine("usage: TagServices tagging|server <tags.json> <port>");
                return 2;
            }

            LoopbackServer server = args[0] == "tagging" ? new TaggingService(args[1]) : new ProjectServer(args[1]);
            server.Start(port);
            Console.WriteLine($"{args[0]} stand-in on http://127.0.0.1:{port}/ serving {args[1]}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
