// Starts the stand-in web timeline server: WebTimelineServer <timeline.json> <port> [<user name> <password>]
using System;
using System.Linq;
using System.Threading;

namespace WebTimelineServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2 && args.Length != 4)
            {
                Console.Error.WriteLine("usage: WebTimelineServer <timeline.json> <port> [<user name> <password>]");
                Environment.Exit(2);
            }

            using (new TimelineServer(args[0], int.Parse(args[1]), args.ElementAtOrDefault(2), args.ElementAtOrDefault(3)))
            {
                Console.WriteLine($"Serving {args[0]} at http://127.0.0.1:{args[1]}/");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
