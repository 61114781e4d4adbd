using System;
using System.IO;
using UnityEngine;

namespace Playset
{
    /// <summary>
    /// The program's start: launches the app, opens the Zoo pack and its playset scene, prints the
    /// layout, then runs a touch script (a file argument, or standard input when it is redirected).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            ZooApp.Start();
            ZooApp.OpenZoo();
            ZooApp.Report("layout:");
            TouchScript.Show(go => true);
            if (args.Length > 0) TouchScript.Run(File.OpenText(args[0]));
            else if (Console.IsInputRedirected) TouchScript.Run(Console.In);
            Host.Quit();
        }
    }
}
