using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    /// <summary>
    /// Does Unity's part: builds scene Title, runs the frames and delivers the player's commands
    /// read from standard input, one a line, until the input ends or the game quits.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Scenes.Register();
            SceneManager.LoadScene("Title");
            Engine.Run(1f);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                if (!Commands.Run(line))
                {
                    break;
                }
            }
        }
    }
}
