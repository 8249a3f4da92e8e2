// Stand-in for the phone: reads touches and system events on standard input and prints the screen after each.
using System;
using System.IO;
using System.Runtime.Loader;
using Xamarin.Forms;

namespace Dalberex.Host
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string app = null;
            string data = Environment.GetEnvironmentVariable("DALBEREX_HOST_DATA");
            var settle = 300;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--app":
                        app = args[i + 1];
                        break;
                    case "--data":
                        data = args[i + 1];
                        break;
                    case "--settle":
                        settle = int.Parse(args[i + 1]);
                        break;
                    default:
                        Console.Error.WriteLine("usage: Dalberex.Host [--app PATH.dll:TYPE] [--data DIR] [--settle MS]");
                        return 2;
                }
            }

            HostSession session;
            try
            {
                session = HostSession.Start(s => app == null ? AppStart.Create(s) : LoadApp(app), data ?? Path.Combine(AppContext.BaseDirectory, "app-data"));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("the app did not start: " + (e.InnerException ?? e));
                return 1;
            }

            using (session)
            {
                session.Settle = TimeSpan.FromMilliseconds(settle);
                Console.Write(session.Run("screen"));
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (Console.IsInputRedirected)
                    {
                        Console.WriteLine("> " + line);
                    }

                    Console.Write(session.Run(line));
                }
            }

            return 0;
        }

        private static Application LoadApp(string spec)
        {
            var colon = spec.LastIndexOf(':');
            var path = Path.GetFullPath(spec.Substring(0, colon));
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                var candidate = Path.Combine(Path.GetDirectoryName(path), name.Name + ".dll");
                return File.Exists(candidate) ? context.LoadFromAssemblyPath(candidate) : null;
            };
            var assembly = AssemblyLoadContext.Default.LoadFromAssemblyPath(path);
            return (Application)Activator.CreateInstance(assembly.GetType(spec.Substring(colon + 1), true));
        }
    }
}
