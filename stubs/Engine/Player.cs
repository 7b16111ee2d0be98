// Stand-in for the Unity engine written for this project: the player loop, scene loading and the text console.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace EngineHost
{
    /// <summary>
    /// Runs a fixed-step frame loop over the static scene state in Scene and drives it from a
    /// line-based text console. Each Frame turns queued keys into the current key set, sends Update
    /// to live behaviours, advances coroutines and tweens, and flushes deferred destroys. It then
    /// performs any pending scene switch by destroying roots not marked dontDestroyOnLoad and
    /// running the registered build action. Execute runs one console command under Guard, which
    /// collects exceptions in Exceptions instead of throwing, then advances one frame; wait instead
    /// advances SECONDS × 30 frames, rounded up, at least one.
    /// </summary>
    public static class Player
    {
        /// <summary>
        /// Time advances by exactly this step and deltaTime is fixed to it, unlike Unity, where
        /// deltaTime follows the real frame duration.
        /// </summary>
        public const float Step = 1f / 30f;

        internal static int frame;
        internal static double time;
        internal static string pendingScene;
        private static bool quitCommand;
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static TextWriter output = TextWriter.Null;

        public static bool Quitted
        {
            get { return Application.quit; }
        }

        public static List<Exception> Exceptions { get; } = new List<Exception>();

        internal static void Report(Exception e)
        {
            Console.Error.WriteLine("Exception: " + e);
            Exceptions.Add(e);
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        public static void Reset(string persistentDataPath = null)
        {
            Scene.pendingDestroys.Clear();
            foreach (Transform root in Scene.roots.ToArray())
            {
                Scene.DestroyNow(root.gameObject);
            }
            Scene.roots.Clear();
            Scene.pendingDestroys.Clear();
            Scene.coroutines.Clear();
            Tweener.running.Clear();
            Resources.cache.Clear();
            Input.pending.Clear();
            Input.down.Clear();
            pendingScene = null;
            quitCommand = false;
            Application.quit = false;
            Exceptions.Clear();
            frame = 0;
            time = 0;
            Time.deltaTime = 0;
            Debug.unityLogger.logEnabled = true;
            Application.persistent = persistentDataPath;
            PlayerPrefs.Reload();
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void Frame()
        {
            frame++;
            time = frame / 30.0;
            Time.deltaTime = Step;
            Input.down.Clear();
            Input.down.UnionWith(Input.pending);
            Input.pending.Clear();
            // Only Update is sent here, unlike Unity, which also calls LateUpdate after every
            // Update pass.
            foreach (MonoBehaviour b in Scene.LiveBehaviours())
            {
                if (Scene.IsLive(b) && Scene.FindMessage(b.GetType(), "Update", Type.EmptyTypes) != null)
                {
                    Scene.Send(b, "Update");
                }
            }
            Scene.RunCoroutines();
            Tweener.Advance(Step);
            Scene.FlushDestroys();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (Transform root in Scene.roots.ToArray())
                {
                    if (!root.gameObject.dontDestroyOnLoad)
                    {
                        Scene.DestroyNow(root.gameObject);
                    }
                }
                Guard(() =>
                {
                    if (!scenes.TryGetValue(name, out Action build))
                    {
                        // An unknown scene is reported through Guard after the old roots are
                        // already destroyed, whereas Unity logs an error and keeps the current
                        // scene.
                        throw new InvalidOperationException("Scene '" + name + "' is not registered");
                    }
                    build();
                });
                Scene.FlushDestroys();
            }
            Input.down.Clear();
        }

        public static void Wait(float seconds)
        {
            int frames = System.Math.Max(1, (int)System.Math.Ceiling(seconds * 30.0 - 1e-3));
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        // Console paths -------------------------------------------------------------------------

        private static string Segment(Transform t)
        {
            List<Transform> siblings = t.parent != null ? t.parent.children : Scene.roots;
            int n = 0;
            foreach (Transform s in siblings)
            {
                if (s.name == t.name)
                {
                    n++;
                }
                if (s == t)
                {
                    break;
                }
            }
            return n >= 2 ? t.name + "#" + n : t.name;
        }

        public static GameObject Find(string path)
        {
            List<Transform> level = Scene.roots;
            Transform found = null;
            foreach (string part in path.Trim().Split('/'))
            {
                string name = part;
                int nth = 1;
                int hash = part.LastIndexOf('#');
                if (hash > 0 && int.TryParse(part.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int n) && n >= 1)
                {
                    name = part.Substring(0, hash);
                    nth = n;
                }
                found = level.Where(t => t.name == name).Skip(nth - 1).FirstOrDefault();
                if (found == null)
                {
                    return null;
                }
                level = found.children;
            }
            return found?.gameObject;
        }

        // Console -------------------------------------------------------------------------------

        public static string Execute(string line)
        {
            StringWriter writer = new StringWriter();
            output = writer;
            try
            {
                string trimmed = line.Trim();
                int space = trimmed.IndexOf(' ');
                string command = space < 0 ? trimmed : trimmed.Substring(0, space);
                string rest = space < 0 ? "" : trimmed.Substring(space + 1).Trim();
                if (command == "wait" && float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0)
                {
                    Wait(seconds);
                    return writer.ToString();
                }
                Guard(() => Command(command, rest));
                Frame();
                return writer.ToString();
            }
            finally
            {
                output = TextWriter.Null;
            }
        }

        public static void Run(TextReader input, TextWriter output)
        {
            Frame();
            string line;
            while (!quitCommand && !Quitted && (line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                output.Write(Execute(line));
                output.Flush();
            }
        }

        private static void Command(string command, string rest)
        {
            switch (command)
            {
                case "tree":
                    if (rest.Length == 0)
                    {
                        foreach (Transform root in Scene.roots.ToArray())
                        {
                            Tree(root, 0);
                        }
                    }
                    else if (Target(rest) is GameObject node)
                    {
                        Tree(node.transform, 0);
                    }
                    return;
                case "click":
                    Click(rest);
                    return;
                case "drag":
                    int cut = rest.LastIndexOf(' ');
                    if (cut > 0 && float.TryParse(rest.Substring(cut + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                    {
                        Drag(rest.Substring(0, cut).Trim(), value);
                        return;
                    }
                    break;
                case "key":
                    if (Enum.TryParse(rest, true, out KeyCode key) && rest.Length > 0 && !char.IsDigit(rest[0]))
                    {
                        Input.pending.Add(key);
                    }
                    else
                    {
                        output.WriteLine("unknown key: " + rest);
                    }
                    return;
                case "focus":
                    if (rest == "on" || rest == "off")
                    {
                        Focus(rest == "on");
                        return;
                    }
                    break;
                case "quit":
                    quitCommand = true;
                    return;
            }
            output.WriteLine("usage: tree [PATH] | click PATH | drag PATH VALUE | key NAME | focus on|off | wait SECONDS | quit");
        }

        private static GameObject Target(string path)
        {
            GameObject go = Find(path);
            if (go == null)
            {
                output.WriteLine("no node at " + path);
                return null;
            }
            if (!go.activeInHierarchy)
            {
                output.WriteLine("inactive: " + path);
                return null;
            }
            return go;
        }

        private static void Tree(Transform t, int depth)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            StringBuilder line = new StringBuilder(new string(' ', depth * 2)).Append(Segment(t));
            foreach (Component c in t.gameObject.components)
            {
                if (c is Text text)
                {
                    line.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
                }
            }
            foreach (Component c in t.gameObject.components)
            {
                if (c is Button button)
                {
                    line.Append(button.IsInteractable() ? " [button]" : " [button off]");
                }
                else if (c is Toggle toggle)
                {
                    line.Append(toggle.isOn ? " [on]" : " [off]");
                }
                else if (c is Scrollbar bar)
                {
                    line.Append(" [bar ").Append(bar.value.ToString("0.00", CultureInfo.InvariantCulture)).Append(']');
                }
                else if (c is Image image && image.fillAmount < 1)
                {
                    line.Append(" [fill ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)).Append(']');
                }
            }
            output.WriteLine(line.ToString());
            foreach (Transform child in t.children.ToArray())
            {
                Tree(child, depth + 1);
            }
        }

        private static bool Refused(GameObject go, string path)
        {
            foreach (Component c in go.components)
            {
                if (c is Selectable s && !s.IsInteractable())
                {
                    output.WriteLine("not interactable: " + path);
                    return true;
                }
            }
            return false;
        }

        private static void Each<T>(GameObject go, Action<T> call)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is T handler && !c.destroyed)
                {
                    Guard(() => call(handler));
                }
            }
        }

        private static void Click(string path)
        {
            GameObject go = Target(path);
            if (go == null || Refused(go, path))
            {
                return;
            }
            if (go.GetComponent<IPointerClickHandler>() == null && go.GetComponent<IPointerDownHandler>() == null)
            {
                output.WriteLine("nothing to click at " + path);
                return;
            }
            PointerEventData data = new PointerEventData();
            // Events go straight to the handlers on the named object, with no raycast, whereas
            // Unity's input modules find the handler by raycast and search up through its parents.
            Each<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Each<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            Each<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        }

        private static void Drag(string path, float value)
        {
            GameObject go = Target(path);
            if (go == null)
            {
                return;
            }
            Scrollbar bar = go.GetComponent<Scrollbar>();
            if (bar == null)
            {
                output.WriteLine("no scrollbar at " + path);
                return;
            }
            if (Refused(go, path))
            {
                return;
            }
            PointerEventData data = new PointerEventData();
            Each<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Each<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
            // The value is assigned directly, whereas Unity's Scrollbar derives it from the
            // pointer position while dragging.
            Guard(() => bar.value = value);
            Each<IDragHandler>(go, h => h.OnDrag(data));
            Each<IEndDragHandler>(go, h => h.OnEndDrag(data));
            Each<IPointerUpHandler>(go, h => h.OnPointerUp(data));
        }

        private static void Focus(bool focus)
        {
            foreach (MonoBehaviour b in Scene.LiveBehaviours())
            {
                System.Reflection.MethodInfo m = Scene.FindMessage(b.GetType(), "OnApplicationFocus", new[] { typeof(bool) });
                if (m != null && Scene.IsLive(b))
                {
                    Guard(() => m.Invoke(b, System.Reflection.BindingFlags.DoNotWrapExceptions, null, new object[] { focus }, null));
                }
            }
        }
    }
}
