// Stand-in for the game's server: starts it on 127.0.0.1:GAME_SERVER_PORT (15000 by default) and
// takes console lines for what a real server would start by itself.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main()
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "15000");
            Server server = new Server(port);
            server.Start();
            Console.WriteLine("game server stand-in on 127.0.0.1:" + port);
            string line;
            while ((line = Console.ReadLine()) != null)
                server.Command(line);
            // Without a console it keeps serving.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
