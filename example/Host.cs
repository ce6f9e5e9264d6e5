/*
 * Drives the game without a window from text commands. Start routes scene loading to Scenes.Build,
 * prints every message published on the kernel, builds the preloader and steps one frame. Main
 * then echoes each input line and hands it to Command. Command parses the line and calls an input
 * helper; each helper sets touch, key or UI state and steps whole frames of frame_c, so the game
 * reacts before the next line is read. Fields and Format turn each message into one printed line,
 * and every line goes to the shared output writer.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using uFrame.Kernel;
using GartaLin.Services;

namespace GartaLin.Example
{
    /// <summary>
    /// Plays Unity's part: steps frames of 0.05 s, feeds touches and keys, and prints every
    /// published message.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Fixed time step given to Engine.Step on every frame; Wait converts seconds into a count
        /// of these, so 1 s is 20 frames.
        /// </summary>
        public const float frame_c = 0.05f;

        /// <summary>
        /// Printed for any non-empty line that Command cannot match, including a known word with
        /// the wrong argument count.
        /// </summary>
        public const string usage_c = "commands: load SCENE | tap X Y | hold X Y | key NAME | click NAME | enter NAME | exit NAME | down NAME | up NAME | wait SECONDS";

        /// <summary>
        /// Public and assignable, so the transcript can go somewhere other than the console; Main's
        /// echo lines go here too.
        /// </summary>
        public static TextWriter output = Console.Out;

        public static void Start()
        {
            Engine.SceneBuilder = Scenes.Build;
            // Subscribed before any scene is built, so messages published from then on are
            // printed. Each one becomes "> " plus its type name and its public fields, for example
            // "> PushScoreCmd score=5".
            uFrameKernel.EventAggregator.GetEvent<object>().Subscribe(x => output.WriteLine("> " + x.GetType().Name + " " + Fields(x)));
            Scenes.Preloader();
            // One frame is stepped so the preloader runs before the first command is read.
            Step();
        }

        public static void Step(int frames = 1)
        {
            // Zero or negative frame counts step nothing.
            for (int i = 0; i < frames; i++)
            {
                Engine.Step(frame_c);
            }
        }

        public static void Wait(float seconds)
        {
            // Frames are rounded up, so 0.07 s becomes 1.4 - 0.001 = 1.399 and then 2 frames. The
            // 0.001 margin stops float rounding just above a whole number from adding a frame, so
            // 0.6 s gives 12 frames and not 13. Zero or negative seconds give 0 frames.
            Step(Mathf.CeilToInt(seconds / frame_c - 0.001f));
        }

        /// <summary>
        /// A touch released at once, at screen pixels.
        /// </summary>
        public static void Tap(float x, float y)
        {
            // Began and Ended fall on separate frames. The third frame runs with no touch at all,
            // so a tap costs 3 frames (0.15 s).
            Engine.SetTouch(TouchPhase.Began, new Vector2(x, y));
            Step();
            Engine.SetTouch(TouchPhase.Ended, new Vector2(x, y));
            Step();
            Engine.ClearTouch();
            Step();
        }

        /// <summary>
        /// A touch held still for 0.6 s; the finger stays down until the next touch.
        /// </summary>
        public static void Hold(float x, float y)
        {
            Engine.SetTouch(TouchPhase.Began, new Vector2(x, y));
            Step();
            // After one Began frame, Stationary is held for 12 frames (13 frames in all). No
            // ClearTouch follows, so the touch is still reported until another command replaces
            // it.
            Engine.SetTouch(TouchPhase.Stationary, new Vector2(x, y));
            Wait(0.6f);
        }

        public static void Key(KeyCode key)
        {
            Engine.PressKey(key);
            Step();
        }

        public static GameObject Find(string name)
        {
            // Unity's GameObject.Find returns only active objects. An inactive object, such as the
            // leaderboard before it is shown, is reported missing, and callers skip their action
            // on the null.
            var go = GameObject.Find(name);
            if (go == null)
            {
                output.WriteLine("no active object named " + name);
            }
            return go;
        }

        public static void Click(string name)
        {
            var go = Find(name);
            if (go != null)
            {
                // The object must carry a Button. Its listeners run at once, with no pointer
                // event, and one frame is then stepped.
                go.GetComponent<Button>().onClick.Invoke();
                Step();
            }
        }

        /// <summary>
        /// Sends a pointer "enter", "exit", "down" or "up" to the handlers of a UI object.
        /// </summary>
        public static void Pointer(string name, string pointer)
        {
            var go = Find(name);
            if (go != null)
            {
                // Every MonoBehaviour on the object that implements the interface matching the
                // word gets a new, empty PointerEventData. One frame is stepped afterwards even if
                // no handler matched.
                foreach (var handler in go.GetComponents<MonoBehaviour>())
                {
                    if (pointer == "enter" && handler is IPointerEnterHandler)
                    {
                        ((IPointerEnterHandler)handler).OnPointerEnter(new PointerEventData());
                    }
                    if (pointer == "exit" && handler is IPointerExitHandler)
                    {
                        ((IPointerExitHandler)handler).OnPointerExit(new PointerEventData());
                    }
                    if (pointer == "down" && handler is IPointerDownHandler)
                    {
                        ((IPointerDownHandler)handler).OnPointerDown(new PointerEventData());
                    }
                    if (pointer == "up" && handler is IPointerUpHandler)
                    {
                        ((IPointerUpHandler)handler).OnPointerUp(new PointerEventData());
                    }
                }
                Step();
            }
        }

        /// <summary>
        /// Runs one command line; an unknown one prints the usage.
        /// </summary>
        public static void Command(string line)
        {
            // Empty entries are dropped, so extra spaces are harmless. A blank line gives no
            // words, and the empty command word prints nothing.
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // x and y need values here because the TryParse calls after && might not run, and the
            // compiler requires definite assignment.
            float x = 0, y = 0;
            // Coordinates parse with the invariant culture, so "tap 10.5 20" means the same on any
            // system locale. Exactly three words are required.
            bool point = words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
            KeyCode key;
            float seconds;
            string word = words.Length > 0 ? words[0] : string.Empty;
            if (word == "load" && words.Length == 2)
            {
                // The scene named by the second word is loaded through PreloaderService's
                // instance, and one frame is stepped.
                PreloaderService.instance.LoadScene(words[1]);
                Step();
            }
            else if (word == "tap" && point)
            {
                Tap(x, y);
            }
            else if (word == "hold" && point)
            {
                Hold(x, y);
            }
            else if (word == "key" && words.Length == 2 && Enum.TryParse(words[1], true, out key))
            {
                Key(key);
            }
            else if (word == "click" && words.Length == 2)
            {
                Click(words[1]);
            }
            else if ((word == "enter" || word == "exit" || word == "down" || word == "up") && words.Length == 2)
            {
                // The command word itself is passed as the pointer kind that Pointer compares
                // against.
                Pointer(words[1], word);
            }
            else if (word == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                Wait(seconds);
            }
            else if (word.Length > 0)
            {
                output.WriteLine(usage_c);
            }
        }

        private static string Fields(object message)
        {
            // Only public instance fields are listed, as name=value pairs joined by spaces;
            // properties are ignored. Every field value starts at depth 0 in Format.
            return string.Join(" ", message.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Select(f => f.Name + "=" + Format(f.GetValue(message), 0)));
        }

        private static string Format(object value, int depth)
        {
            var component = value as Component;
            // The cast to UnityEngine.Object makes Unity's overloaded == apply, so a destroyed
            // object prints "null" instead of throwing when its name is read.
            if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))
            {
                return "null";
            }
            // This is checked before the general UnityEngine.Object case, so a component prints
            // its GameObject's name rather than its own.
            if (component != null)
            {
                return component.gameObject.name;
            }
            if (value is UnityEngine.Object)
            {
                return ((UnityEngine.Object)value).name;
            }
            if (value is Resource)
            {
                return ((Resource)value).Type + ":" + ((Resource)value).Count;
            }
            // Strings are enumerable over their characters, so they are excluded here to print
            // whole. Elements are formatted one level deeper, and null elements print "null".
            if (value is IEnumerable && !(value is string))
            {
                return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(x => Format(x, depth + 1))) + "]";
            }
            // Depth only rises for collection elements. A class inside a collection prints through
            // Convert.ToString, while a class held in a field prints its fields in braces, because
            // Fields restarts at depth 0.
            if (value.GetType().IsClass && !(value is string) && depth < 1)
            {
                return "{" + Fields(value) + "}";
            }
            // Numbers, enums, structs and strings print in the invariant culture, so 0.5f prints
            // "0.5" whatever the system locale.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public static class Program
    {
        public static void Main()
        {
            Host.Start();
            string line;
            // Reads standard input until it ends. Each line is echoed with "$ " before it runs, so
            // the transcript shows each command above the messages it caused.
            while ((line = Console.ReadLine()) != null)
            {
                Host.output.WriteLine("$ " + line);
                Host.Command(line);
            }
        }
    }
}
