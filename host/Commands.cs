// Plays the native app: one typed command a line, engine input handled here, the rest to the core stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using Zenderia;

namespace Host
{
    public static class Commands
    {
        [DllImport("ZenderiaCoreJNI")]
        static extern int standin_command(string line);

        [DllImport("ZenderiaCoreJNI")]
        static extern string standin_take_output();

        /// <summary>Boots the engine on the project's Assets folder, beside host/ in the source tree.</summary>
        public static void Boot() =>
            Engine.Boot(typeof(Commands).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "Assets").Value);

        /// <summary>The core's lines since the last call.</summary>
        public static string TakeCoreOutput() => standin_take_output();

        /// <summary>
        /// Runs one line, then one frame (N for "frames N"); blank lines and # comments do nothing.
        /// </summary>
        public static void Execute(string line)
        {
            var t = Split(line);
            if (t.Count == 0 || t[0].StartsWith("#")) return;
            int frames = 1;
            switch (t[0])
            {
                case "frames": frames = int.Parse(t[1]); break;
                case "mouse":
                    Engine.SetMouse(F(t[1]), F(t[2]));
                    if (t[3] != "move") Engine.SetMouseButton(0, t[3] == "down");
                    break;
                case "key": Engine.SetKey(Enum.Parse<KeyCode>(t[1], true), t[2] == "down"); break;
                case "touch": Engine.SetTouch(int.Parse(t[1]), F(t[2]), F(t[3]), t[4] == "down" ? TouchPhase.Began : t[4] == "up" ? TouchPhase.Ended : TouchPhase.Moved); break;
                case "screen": Engine.SetScreen(int.Parse(t[1]), int.Parse(t[2])); break;
                case "send": Send(t[1], t[2], t.Count > 3 ? t[3] : null); break;
                default:
                    if (!CallExposed(t)) standin_command(line);
                    break;
            }
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        /// <summary>As the native app's UnitySendMessage: the named method on the active object's scripts.</summary>
        static void Send(string name, string method, string arg)
        {
            var go = GameObject.Find(name);
            if (go == null) { Console.WriteLine("send: no active object " + name); return; }
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null) Invoke(m, c, m.GetParameters().Length == 0 ? null : new object[] { arg });
            }
        }

        /// <summary>
        /// A method of Interface exposed to the web export only (the native app registers the others with the
        /// core), called as a web host's export layer does; its return value is printed.
        /// </summary>
        static bool CallExposed(List<string> t)
        {
            var m = typeof(Interface).GetMethods().FirstOrDefault(x => x.Name == t[0]
                && x.GetCustomAttribute<ExposeDifferentiatedAttribute>() is { InAndroidIntegrated: false, IniOSIntegrated: false });
            if (m == null) return false;
            int k = 1;
            var args = m.GetParameters().Select(p =>
                p.ParameterType == typeof(Vector2) ? (object)new Vector2(F(t[k++]), F(t[k++]))
                : p.ParameterType == typeof(bool) ? (object)(t[k++] is "1" or "true")
                : Convert.ChangeType(t[k++], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            var result = Invoke(m, null, args);
            if (result != null) Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} -> {1}", t[0], result));
            return true;
        }

        /// <summary>A script's exception is logged and the host goes on, as in Unity.</summary>
        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Words separated by spaces; a "quoted string" is one word.</summary>
        static List<string> Split(string line)
        {
            var words = new List<string>();
            for (int i = 0; i < line.Length; i++)
            {
                if (char.IsWhiteSpace(line[i])) continue;
                int end = line[i] == '"' ? line.IndexOf('"', i + 1) : line.IndexOfAny(new[] { ' ', '\t' }, i);
                if (end < 0) end = line.Length;
                words.Add(line[i] == '"' ? line.Substring(i + 1, end - i - 1) : line.Substring(i, end - i));
                i = end;
            }
            return words;
        }
    }
}
