// Loopback stand-in for the Microsoft Graph calendar and the Exchange web service: starts the server and prints the
// settings that point the plug-in at it and the properties that a sign-in gives a timeline.
// Usage: ExchangeCalendarServer --items <items.json> [--port N] [--user NAME --password PASSWORD] [--token TOKEN]
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ExchangeCalendarServer
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            string Option(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();

            var itemsPath = Option("--items");
            if (itemsPath == null)
            {
                Console.Error.WriteLine("usage: ExchangeCalendarServer --items <items.json> [--port N] [--user NAME --password PASSWORD] [--token TOKEN]");
                return 2;
            }

            await using (var server = await CalendarStandInServer.StartAsync(Path.GetFullPath(itemsPath), Option("--user"), Option("--password"), Option("--token"), int.Parse(Option("--port") ?? "0")))
            {
                Console.WriteLine($"settings: {{ \"ExchangeCalendar.GraphAddress\": \"{server.GraphAddress}\", \"ExchangeCalendar.ExchangeWebServiceAddress\": \"{server.ExchangeWebServiceAddress}\" }}");
                Console.WriteLine($"sign-in: {server.SignInProperties.ToJsonString()}");
                await server.WaitForShutdownAsync();
            }

            return 0;
        }
    }
}
