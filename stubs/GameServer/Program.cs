// Stand-in for the game's server: starts GameServer.Server and runs until Enter, Ctrl+C or end of input.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8989;
            if (args.Length > 0 && (!int.TryParse(args[0], out port) || port < 1 || port > 65535))
            {
                Console.Error.WriteLine("usage: GameServer [port]");
                return 2;
            }
            Server server = new Server();
            server.Start(port);
            Console.WriteLine("GameServer listening on " + server.Url);

            ManualResetEventSlim done = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            Thread input = new Thread(() =>
            {
                Console.ReadLine();
                done.Set();
            });
            input.IsBackground = true;
            input.Start();

            done.Wait();
            server.Stop();
            return 0;
        }
    }
}
