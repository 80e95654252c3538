using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The typed commands of the start (the README lists them). Run one line on the main thread,
    /// between frames; the returned text is what the command prints. Tests call Run directly.
    /// </summary>
    public static class Commands
    {
        public const string Usage = "commands: click <path> [x y] | hold <path> <s> | drag <path> <x1> <y1> <x2> <y2> | pinch <f> | pan <dx> <dy> | key escape | focus <true|false> | url [param] | message <path> <method> [arg] | menu <path> <item> | gui <label> [text] | wait <s> | show [path] | quit";

        public static bool QuitRequested { get; set; }

        public static string Run(string line)
        {
            var a = Split(line);
            if (a.Count == 0) return "";
            try
            {
                var command = a[0].ToLowerInvariant();
                // The path may hold spaces: it is the longest run of words naming an object.
                var go = command is "click" or "hold" or "drag" or "message" or "menu" || command == "show" && a.Count > 1 ? Path(a) : null;
                switch (command)
                {
                    case "click":
                        HostInput.Click(go, a.Count >= 3 ? new Vector2(F(a[1]), F(a[2])) : (Vector2?)null);
                        return "";
                    case "hold": HostInput.Hold(go, F(a[1])); return "";
                    case "drag": HostInput.Drag(go, new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4]))); return "";
                    case "pinch": HostInput.Pinch(F(a[1])); return "";
                    case "pan": HostInput.Pan(new Vector2(F(a[1]), F(a[2]))); return "";
                    case "key": HostInput.Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); return "";
                    case "focus": Player.Broadcast("OnApplicationFocus", bool.Parse(a[1])); return "";
                    case "url":
                        // The native side sends this message to the object of MainManager.
                        (Find("/MainManager") ?? throw new ArgumentException("no MainManager")).SendMessage("OnOpenWithUrl", string.Join(" ", a.Skip(1)));
                        return "";
                    case "message":
                        // Only the messages the native side sends; any other method would pass the game's checks.
                        if (a[1] is not ("OnLowMemoryMessage" or "Log" or "SetEscapeWindow")) return "message takes OnLowMemoryMessage, Log or SetEscapeWindow";
                        if (a.Count > 2) go.SendMessage(a[1], string.Join(" ", a.Skip(2)));
                        else go.SendMessage(a[1]);
                        return "";
                    case "menu": return Menu(go, string.Join(" ", a.Skip(1)));
                    case "gui": HostInput.Gui(a[1], a.Count > 2 ? string.Join(" ", a.Skip(2)) : null); return "";
                    case "wait": Player.RunFor(F(a[1])); return "";
                    case "show": return go != null ? Show(go) : Show();
                    case "quit": case "exit": QuitRequested = true; return "";
                }
            }
            catch (ArgumentOutOfRangeException) { }
            catch (FormatException) { }
            catch (ArgumentException e) { return e.Message; }
            return Usage;
        }

        /// <summary>Words of the line; "double quotes" keep spaces inside one word.</summary>
        static List<string> Split(string line)
        {
            var words = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (var ch in line ?? "")
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted) { if (any) words.Add(sb.ToString()); sb.Clear(); any = false; }
                else { sb.Append(ch); any = true; }
            }
            if (any) words.Add(sb.ToString());
            return words;
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Takes the object path from a[1] on (words joined by spaces) and leaves the other arguments in a[1..].</summary>
        static GameObject Path(List<string> a)
        {
            for (int n = a.Count - 1; n >= 1; n--)
            {
                var path = string.Join(" ", a.Skip(1).Take(n));
                var go = Find(path);
                if (go == null) continue;
                a.RemoveRange(1, n);
                return go;
            }
            throw new ArgumentException("no object " + string.Join(" ", a.Skip(1)));
        }

        /// <summary>"/Root/Child/Leaf" from a scene root; "Name[i]" is the i-th sibling of that name (from 0).</summary>
        public static GameObject Find(string path)
        {
            Transform found = null;
            var level = Player.Roots.Select(r => r.transform);
            foreach (var part in path.Trim('/').Split('/'))
            {
                var m = Regex.Match(part, @"^(.*)\[(\d+)\]$");
                var name = m.Success ? m.Groups[1].Value : part;
                found = level.Where(t => t.name == name).Skip(m.Success ? int.Parse(m.Groups[2].Value) : 0).FirstOrDefault();
                if (found == null) return null;
                level = found.Cast<Transform>();
            }
            return found.gameObject;
        }

        static string Menu(GameObject go, string item)
        {
            foreach (var c in go.GetComponents<Component>())
                for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        foreach (var at in m.CustomAttributes)
                            if (at.AttributeType == typeof(ContextMenu) && (string)at.ConstructorArguments[0].Value == item)
                            {
                                m.Invoke(c, null);
                                return "";
                            }
            return "no menu item '" + item + "' on " + go.name;
        }

        /// <summary>The live objects under go (all scene roots when null), indented.</summary>
        public static string Show(GameObject go = null)
        {
            var sb = new StringBuilder();
            if (go == null) foreach (var r in Player.Roots.ToList()) Show(r, 0, sb);
            else Show(go, 0, sb);
            return sb.ToString().TrimEnd('\n');
        }

        static void Show(GameObject go, int depth, StringBuilder sb)
        {
            if (go == null) return;
            sb.Append(' ', depth * 2).Append(go.name);
            if (!go.activeSelf) sb.Append(" (inactive)");
            var text = go.GetComponent<Text>();
            if (text != null) sb.Append(" text=\"").Append(text.text).Append('"');
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) sb.Append(" isOn=").Append(toggle.isOn);
            if (go.GetComponent<Image>() != null) sb.Append(" [image]");
            var raw = go.GetComponent<RawImage>();
            if (raw != null) sb.Append(raw.texture != null ? " [rawimage]" : " [rawimage empty]");
            var button = go.GetComponent<Button>();
            if (button != null) sb.Append(button.interactable ? " [button]" : " [button disabled]");
            sb.Append('\n');
            foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, sb);
        }
    }
}
