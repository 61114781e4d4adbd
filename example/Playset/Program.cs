using System;
using System.IO;
using UnityEngine;

namespace Playset
{
    /// <summary>
    /// The program's start: launches the app, opens the Zoo pack and its playset scene, lets the
    /// staging settle for a second, prints what a script can aim at (touch areas and sockets),
    /// then runs a touch script (a file argument, or standard input when it is redirected).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            PlaysetScene.Open();
            Host.Step(60);
            AppServices.Show();
            ZooApp.Report("layout:");
            TouchScript.Show(go => go.GetComponent<PelneTra.TouchArea>() || go.GetComponent<DravoVik.Sockets.Socket>());
            if (args.Length > 0) TouchScript.Run(File.OpenText(args[0]));
            else if (Console.IsInputRedirected) TouchScript.Run(Console.In);
            Host.Quit();
        }
    }
}
