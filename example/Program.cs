// The host program: builds the scene on the stand-ins, boots the game and plays the commands read from standard input.
using System;

namespace SydaTia.Example
{
    public static class Program
    {
        public static void Main()
        {
            // A fixed seed, so that a session file replays the same targets.
            UnityEngine.Random.InitState(0);
            Scene.Boot();
            var session = new Session(Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                session.Run(line);
            }
        }
    }
}
