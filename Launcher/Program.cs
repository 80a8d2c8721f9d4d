/*
 * The program SolraDor: builds the launcher scene and runs the player loop until the program
 * quits. Standard input drives the text console that stands in for screen, mouse and keyboard.
 */
using System;
using UnityEngine;

namespace SolraDor.Launcher
{
    public static class Program
    {
        public static int Main()
        {
            TextConsole.Start(Console.In, Console.Out);
            PlayerLoop.Run(LauncherScene.Build);
            return 0;
        }
    }
}
