// Stand-in for the game's server: starts GameServer.Server and runs until Enter, Ctrl+C or end of input.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main()
        {
            Server server = new Server();
            server.Start(8989);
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
