/*
 * Boots a GamePlayer that writes to the console, then hands it each console line until input ends
 * or Host reports a quit.
 */
using System;
using UnityStandIn;

namespace Vellenia.GMTK23.Player
{
    public static class Program
    {
        public static void Main()
        {
            var player = GamePlayer.Boot(Console.Out);
            Console.WriteLine("Ready: wait SECONDS, click NAME, key KEY..., hold KEY SECONDS, enter NAME, exit NAME, tap X Y, point X Y, show");
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                player.Run(line);
            }
        }
    }
}
