// Starts the stand-in for the game's web server (see Server.cs): GameServer <port>.
using System;
using System.Threading;

namespace GameServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            Server server = new Server(int.Parse(args[0]));
            server.Start();
            Console.WriteLine("Game server stand-in at " + server.Address + ", serving the games of games.xml. Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
