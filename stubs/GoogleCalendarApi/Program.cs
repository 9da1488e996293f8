// Stand-in for Google's Calendar API server and sign-in (see CalendarApiServer and SignIn).
// Usage: GoogleCalendarApi serve <calendars.json> <port> | sign-in <plug-in content folder> <timeline key>
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GoogleCalendarApi
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            switch (args.Length == 3 ? args[0] : null)
            {
                case "serve":
                    using (var server = new CalendarApiServer(args[1], int.Parse(args[2])))
                    {
                        Console.WriteLine($"Serving {args[1]} at {server.BaseUri}");
                        await Task.Delay(Timeout.Infinite);
                    }

                    return 0;
                case "sign-in":
                    await SignIn.StoreTokenAsync(args[1], args[2]);
                    Console.WriteLine($"Stored a token for {args[2]} in {args[1]}");
                    return 0;
                default:
                    Console.Error.WriteLine("usage: GoogleCalendarApi serve <calendars.json> <port> | sign-in <plug-in content folder> <timeline key>");
                    return 2;
            }
        }
    }
}
