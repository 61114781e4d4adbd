using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DravoVik.Sockets;
using PelneTra;
using UnityEngine;

namespace Playset
{
    /// <summary>
    /// Runs a touch script: one command a line, positions in screen pixels (origin bottom left).
    ///   wait N               run N frames
    ///   down F X Y           finger F touches (X, Y), then one frame
    ///   move F X Y [N]       finger F slides to (X, Y) over N frames (1 by default)
    ///   up F                 finger F lifts, then one frame
    ///   tap X Y              a quick touch and lift at (X, Y)
    ///   show                 prints every active object
    /// Blank lines and lines starting with # are skipped.
    /// </summary>
    public static class TouchScript
    {
        static readonly Vector2[] s_Fingers = new Vector2[10];

        public static void Run(TextReader reader)
        {
            string line;
            while ((line = reader.ReadLine()) != null) Run(line);
        }

        public static void Run(string line)
        {
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
            var touches = TouchDispatcher.Instance;
            switch (words[0])
            {
                case "wait": Host.Step((int)number(1)); break;
                case "down":
                    s_Fingers[(int)number(1)] = new Vector2(number(2), number(3));
                    touches.Began((int)number(1), s_Fingers[(int)number(1)]);
                    Host.Step();
                    break;
                case "move":
                    int finger = (int)number(1), frames = words.Length > 4 ? (int)number(4) : 1;
                    Vector2 from = s_Fingers[finger], to = new Vector2(number(2), number(3));
                    for (int i = 1; i <= frames; i++)
                    {
                        touches.Moved(finger, Vector2.Lerp(from, to, (float)i / frames));
                        Host.Step();
                    }
                    s_Fingers[finger] = to;
                    break;
                case "up": touches.Ended((int)number(1)); Host.Step(); break;
                case "tap":
                    Run("down 9 " + words[1] + " " + words[2]);
                    Run("up 9");
                    break;
                case "show": Show(go => true); break;
                default: Host.Report("script: unknown command " + line); break;
            }
        }

        /// <summary>Prints each active object that passes the filter: path, world and screen position, parent socket.</summary>
        public static void Show(Func<GameObject, bool> filter)
        {
            var camera = Camera.main;
            foreach (var go in Host.GameObjects.Where(g => g.activeInHierarchy && filter(g)))
            {
                Vector3 world = go.transform.position;
                Vector3 screen = camera ? camera.WorldToScreenPoint(world) : Vector3.zero;
                var socketable = go.GetComponent<Socketable>();
                string socket = socketable && socketable.Socket ? " in " + Path(socketable.Socket.transform) : "";
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} world ({1:0.00}, {2:0.00}) screen ({3:0}, {4:0}){5}",
                    Path(go.transform), world.x, world.y, screen.x, screen.y, socket));
            }
        }

        public static string Path(Transform t)
        {
            return t.parent ? Path(t.parent) + "/" + t.name : t.name;
        }
    }
}
