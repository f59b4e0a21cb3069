// The host's typed commands: a player's clicks, drags, the back key and waits, and a look at what the screens show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Dordevel.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public class Commands
    {
        public const float FrameTime = 1f / 30;
        readonly TextWriter output;

        public Commands(TextWriter output = null)
        {
            this.output = output ?? Console.Out;
        }

        /// <summary>Runs one command line; false once the game is to end.</summary>
        public bool Execute(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            switch (words[0])
            {
                case "click":
                    Click(Find(words, 1));
                    break;
                case "drag":
                    Drag(Find(words, 1), Number(words, 2), Number(words, 3), words.Length > 4 ? (int)Number(words, 4) : 1);
                    break;
                case "back":
                    Engine.PressKey(KeyCode.Escape);
                    Wait(FrameTime);
                    break;
                case "wait":
                    Wait(Number(words, 1));
                    break;
                case "look":
                    Look();
                    break;
                case "pause":
                    Engine.SendMessageToAll("OnApplicationFocus", false);
                    Engine.SendMessageToAll("OnApplicationPause", true);
                    break;
                case "resume":
                    Engine.SendMessageToAll("OnApplicationFocus", true);
                    Engine.SendMessageToAll("OnApplicationPause", false);
                    break;
                case "quit":
                    Quit();
                    return false;
                default:
                    output.WriteLine("unknown command: " + words[0] + " (click, drag, back, wait, look, pause, resume, quit)");
                    break;
            }
            if (Engine.QuitRequested)
            {
                Quit();
                return false;
            }
            return true;
        }

        public void Quit()
        {
            Engine.SendMessageToAll("OnApplicationQuit");
        }

        public void Wait(float seconds)
        {
            var frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.RunFrame(FrameTime);
        }

        static float Number(string[] words, int index)
        {
            return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : 0;
        }

        GameObject Find(string[] words, int index)
        {
            var name = words.Length > index ? words[index] : string.Empty;
            var found = Find(name);
            if (found == null) output.WriteLine("no active object named " + name);
            return found;
        }

        /// <summary>An active object by its shown name (see Look), its own name or its path from a root.</summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.LiveObjects)
            {
                if (go.activeInHierarchy && (ShownName(go) == name || go.name == name || Path(go) == name)) return go;
            }
            return null;
        }

        static string Path(GameObject go)
        {
            return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
        }

        /// <summary>A copy made by Instantiate shows as its name and its number among the active copies: ParkCard1.</summary>
        public static string ShownName(GameObject go)
        {
            if (!go.name.EndsWith("(Clone)")) return go.name;
            int number = 0;
            foreach (var other in Engine.LiveObjects)
            {
                if (other.activeInHierarchy && other.name == go.name) number++;
                if (ReferenceEquals(other, go)) break;
            }
            return go.name.Substring(0, go.name.Length - "(Clone)".Length) + number;
        }

        void Click(GameObject go)
        {
            if (go == null) return;
            var data = new PointerEventData(EventSystem.current) { position = new Vector2(960, 540) };
            var handlers = go.GetComponents<IPointerClickHandler>();
            if (handlers.Length == 0) output.WriteLine(ShownName(go) + " takes no click");
            foreach (var handler in handlers)
            {
                var button = handler as Button;
                if (button != null && !button.interactable) output.WriteLine(ShownName(go) + " is not clickable");
                handler.OnPointerClick(data);
            }
            Wait(FrameTime);
        }

        void Drag(GameObject go, float dx, float dy, int touches)
        {
            if (go == null) return;
            Input.touchCount = touches;
            var data = new PointerEventData(EventSystem.current) { position = new Vector2(960, 540), delta = new Vector2(dx, dy) };
            foreach (var handler in go.GetComponents<IDragHandler>()) handler.OnDrag(data);
            Input.touchCount = 0;
            Wait(FrameTime);
        }

        void Look()
        {
            var shown = new List<GameObject>();
            foreach (var go in Engine.LiveObjects)
            {
                if (go.activeInHierarchy && (go.GetComponent<AbstractScreen>() != null || go.GetComponent<PopupController>() != null)) shown.Add(go);
            }
            foreach (var screen in shown)
            {
                output.WriteLine("screen " + ShownName(screen));
                foreach (var t in screen.GetComponentsInChildren<Transform>())
                {
                    var go = t.gameObject;
                    if (go != screen && shown.Contains(go)) continue;
                    var button = go.GetComponent<Button>();
                    var text = go.GetComponent<Text>();
                    if (button != null)
                    {
                        var labels = new List<string>();
                        foreach (var label in go.GetComponentsInChildren<Text>()) labels.Add(label.text);
                        output.WriteLine("  button " + ShownName(go) + " \"" + string.Join(" | ", labels) + "\"" + (button.interactable ? " clickable" : " not clickable"));
                    }
                    else if (text != null && !string.IsNullOrEmpty(text.text) && go.GetComponentInParent<Button>() == null)
                    {
                        output.WriteLine("  text " + ShownName(go) + " \"" + text.text.Replace("\n", " ") + "\"");
                    }
                }
            }
        }
    }
}
