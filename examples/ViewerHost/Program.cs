// Stands in for the Unity player that runs the viewer: it builds the viewer's scene (ViewerScene) and runs the
// player loop (UnityEngine.Host) frame by frame until Application.Quit. Nothing more.
using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace ViewerHost
{
    static class Program
    {
        // The command line reaches the scripts as it reaches them in the player: Environment.GetCommandLineArgs()
        // gives the program's path first, then the arguments as given, so "-single-instance -popupwindow uid=N"
        // puts uid=N at index 3, where CreateObjects.Awake reads it.
        static void Main()
        {
            // The player's data folder sits beside it, named after it.
            Application.dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ViewerHost_Data");
            ViewerScene.Build();
            while (!Host.HasQuit)
            {
                Host.Frame();
                Thread.Sleep((int)(Host.FrameTime * 1000));
            }
        }
    }
}
