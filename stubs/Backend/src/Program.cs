// Stand-in for the app's own server: a loopback JSON document store by path, answers seeded from --data FILE.
using System;
using System.IO;
using System.Text.Json;
using Microsoft.Extensions.Configuration;

namespace Dalberex.Backend
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var configuration = new ConfigurationBuilder().AddCommandLine(args).Build();
            var url = configuration["urls"] ?? "http://127.0.0.1:5080";

            try
            {
                using var server = BackendServer.Start(url, configuration["data"], Console.Out);
                Console.WriteLine($"Listening on {server.Url}");
                server.WaitForShutdown();
                return 0;
            }
            catch (Exception ex) when (ex is ArgumentException or IOException or JsonException)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
        }
    }
}
