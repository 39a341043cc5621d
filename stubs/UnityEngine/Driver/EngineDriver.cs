// Stand-in for the player's hands and eyes: the driver's Screen/Tap/Type/Drag/Key, and B's per-frame hooks into the engine loop.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

namespace UnityEngine
{
    public static partial class Engine
    {
        const int FramesPerMove = 4, FramesOnTarget = 2;

        // ---- Screen ----

        // The active objects of the loaded scenes that show something (or hold something that does), as an indented tree.
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (SceneData s in EngineLoop.LoadedScenes())
            {
                string sceneName = s == EngineLoop.ddol ? "DontDestroyOnLoad" : s.name.Length > 0 ? s.name : "(untitled)";
                var lines = new List<string>();
                foreach (var (t, label) in Labelled(s.roots)) Render(t.gameObject, label, 1, false, lines);
                if (lines.Count == 0 && s == EngineLoop.ddol) continue;
                sb.Append(sceneName).Append(" (scene)\n");
                foreach (string l in lines) sb.Append(l).Append('\n');
            }
            return sb.ToString();
        }

        // Active, live transforms with the names Screen shows: "Name", or "Name#n" among same-named siblings.
        static IEnumerable<(Transform, string)> Labelled(List<Transform> list)
        {
            var live = list.FindAll(t => t != null && t.gameObject.activeSelf);
            foreach (Transform t in live)
            {
                string n = t.gameObject.name;
                int same = 0, rank = 0;
                foreach (Transform o in live) if (o.gameObject.name == n) { same++; if (o == t) rank = same; }
                yield return (t, same > 1 ? n + "#" + rank : n);
            }
        }

        // Appends the lines of go's subtree; returns whether anything was appended. inControl: texts belong to a control above.
        static bool Render(GameObject go, string label, int depth, bool inControl, List<string> lines)
        {
            int at = lines.Count;
            string control = ControlTag(go);
            string own = control ?? (inControl ? null : Shows(go));
            if (control != null && go.GetComponent<Dropdown>() == null)
            {
                var texts = new List<string>();
                CollectTexts(go, texts, true);
                if (texts.Count > 0) own += "  " + string.Join(" ", texts);
            }
            bool any = false;
            foreach (var (child, childLabel) in Labelled(go.transform.m_Children))
                any |= Render(child.gameObject, childLabel, depth + 1, inControl || control != null, lines);
            if (own == null && !any) return false;
            lines.Insert(at, new string(' ', depth * 2) + label + (own != null && own.Length > 0 ? (own.StartsWith("  ") ? own : " " + own) : ""));
            return true;
        }

        // "[button]", "[toggle on]", "[input "..."]", "[dropdown "..."]" for a control, else null.
        static string ControlTag(GameObject go)
        {
            string Inter(Selectable s) => s.isActiveAndEnabled && s.IsInteractable() ? "" : ", not interactable";
            var input = go.GetComponent<InputField>();
            if (input != null) return "[input " + Quote(input.contentType == InputField.ContentType.Password ? new string('*', input.text.Length) : input.text) + Inter(input) + "]";
            var tmpInput = go.GetComponent<TMP_InputField>();
            if (tmpInput != null) return "[input " + Quote(tmpInput.contentType == TMP_InputField.ContentType.Password ? new string('*', tmpInput.text.Length) : tmpInput.text) + Inter(tmpInput) + "]";
            var dropdown = go.GetComponent<Dropdown>();
            if (dropdown != null) return "[dropdown " + Quote(dropdown.options.Count > dropdown.value ? dropdown.options[dropdown.value].text : "") + Inter(dropdown) + "]";
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) return "[toggle " + (toggle.isOn ? "on" : "off") + Inter(toggle) + "]";
            var button = go.GetComponent<Button>();
            if (button != null) return "[button" + Inter(button) + "]";
            return null;
        }

        // What a plain object shows: its text, or the name of its sprite; null if nothing.
        static string Shows(GameObject go)
        {
            var texts = new List<string>();
            CollectTexts(go, texts, false);
            if (texts.Count > 0) return "  " + string.Join(" ", texts);
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null) return "[image " + image.sprite.name + "]";
            var sr = go.GetComponent<SpriteRenderer>();
            if (sr != null && sr.enabled && sr.sprite != null)
            {
                Vector2 at = ScreenPoint(go); // where on the screen, in pixels: world sprites move
                return "[sprite " + sr.sprite.name + " at " + Mathf.RoundToInt(at.x) + "," + Mathf.RoundToInt(at.y) + "]";
            }
            return null;
        }

        // Texts shown by go (and, for a control, by its active descendants that are not controls themselves).
        static void CollectTexts(GameObject go, List<string> texts, bool deep)
        {
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled && text.text.Length > 0 && !IsInputLabel(go)) texts.Add(Quote(StripTags(text.text)));
            var tmp = go.GetComponent<TMP_Text>();
            if (tmp != null && tmp.enabled && tmp.text.Length > 0 && !IsInputLabel(go)) texts.Add(Quote(tmp.GetParsedText()));
            if (!deep) return;
            foreach (Transform c in go.transform.m_Children)
                if (c.gameObject.activeSelf && ControlTag(c.gameObject) == null) CollectTexts(c.gameObject, texts, true);
        }

        // The label and placeholder of an input field show through its [input] tag instead.
        static bool IsInputLabel(GameObject go)
        {
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                var i = t.GetComponent<InputField>();
                if (i != null) return i.textComponent != null && i.textComponent.gameObject == go || i.placeholder != null && i.placeholder.gameObject == go;
                var ti = t.GetComponent<TMP_InputField>();
                if (ti != null) return ti.textComponent != null && ti.textComponent.gameObject == go || ti.placeholder != null && ti.placeholder.gameObject == go;
            }
            return false;
        }

        static readonly Regex RichTag = new Regex(@"<(/?[a-zA-Z]+[^<>]*|#[0-9a-fA-F]{3,8})>");
        static string StripTags(string s) => RichTag.Replace(s, "");
        static string Quote(string s) => "\"" + s.Replace("\r", "").Replace("\n", "\\n") + "\"";

        // ---- finding ----

        // The active objects matching a name or path ("Canvas/PlayButton", "Letter(Clone)#2"), topmost first.
        static List<GameObject> FindActive(string nameOrPath)
        {
            var found = new List<(GameObject go, int order, int index)>();
            string[] parts = nameOrPath.Split('/');
            int n = 0;
            foreach (SceneData s in EngineLoop.LoadedScenes())
                foreach (var (root, label) in Labelled(s.roots))
                    Walk(root, label, parts, found, ref n);
            found.Sort((a, b) => a.order != b.order ? b.order.CompareTo(a.order) : b.index.CompareTo(a.index));
            return found.ConvertAll(f => f.go);
        }

        static void Walk(Transform t, string label, string[] parts, List<(GameObject, int, int)> found, ref int n)
        {
            n++;
            if (Matches(t, label, parts, parts.Length - 1)) found.Add((t.gameObject, SortingOrder(t), n));
            foreach (var (c, childLabel) in Labelled(t.m_Children)) Walk(c, childLabel, parts, found, ref n);
        }

        // The last part names t (plain name or its "#n" label); earlier parts name its parents in turn.
        static bool Matches(Transform t, string label, string[] parts, int i)
        {
            if (parts[i] != t.gameObject.name && parts[i] != label) return false;
            if (i == 0) return true;
            Transform p = t.parent;
            if (p == null) return false;
            List<Transform> siblings = p.parent != null ? p.parent.m_Children : EngineLoop.RootList(p.gameObject) ?? new List<Transform> { p };
            foreach (var (s, sl) in Labelled(siblings)) if (s == p) return Matches(p, sl, parts, i - 1);
            return false;
        }

        // The sorting order the object is drawn with: that of the nearest canvas that overrides sorting, else the root canvas.
        static int SortingOrder(Transform t)
        {
            Canvas found = null;
            for (; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (c == null) continue;
                found = c;
                if (c.overrideSorting) break;
            }
            return found != null ? found.sortingOrder : int.MinValue;
        }

        // ---- acting ----

        // Clicks the active Button (or flips the Toggle) with that name or path, or the one holding that object (a click on a
        // button's label reaches the button, as in Unity). Any other object gets a touch at its screen point.
        public static bool Tap(string nameOrPath)
        {
            var all = FindActive(nameOrPath);
            foreach (GameObject go in all)
                for (Transform t = go.transform; t != null; t = t.parent)
                {
                    var button = t.GetComponent<Button>();
                    if (button != null) return button.Press();
                    var toggle = t.GetComponent<Toggle>();
                    if (toggle != null) return toggle.Press();
                }
            if (all.Count == 0) return false;
            Vector2 p = ScreenPoint(all[0]);
            Touches(new[] { p }, 0);
            return true;
        }

        // Types into the active InputField / TMP_InputField (onValueChanged, then onEndEdit); for a Dropdown, picks the option
        // with that text (or index).
        public static bool Type(string nameOrPath, string text)
        {
            foreach (GameObject go in FindActive(nameOrPath))
            {
                var input = go.GetComponent<InputField>();
                if (input != null) return input.TypeText(text);
                var tmpInput = go.GetComponent<TMP_InputField>();
                if (tmpInput != null) return tmpInput.TypeText(text);
                var dropdown = go.GetComponent<Dropdown>();
                if (dropdown != null)
                {
                    if (!dropdown.isActiveAndEnabled || !dropdown.IsInteractable()) return false;
                    int i = dropdown.options.FindIndex(o => o.text == text);
                    if (i < 0 && !(int.TryParse(text, out i) && i >= 0 && i < dropdown.options.Count)) return false;
                    dropdown.value = i;
                    return true;
                }
            }
            return false;
        }

        // One finger down on the first object's screen point, moved to each next object over a few frames (passing a point
        // that touches no collider between objects, as a finger lifts off one letter before it reaches the next), then lifted.
        public static bool Drag(params string[] nameOrPaths)
        {
            if (nameOrPaths == null || nameOrPaths.Length == 0) return false;
            var points = new List<Vector2>();
            foreach (string n in nameOrPaths)
            {
                var all = FindActive(n);
                if (all.Count == 0) return false;
                points.Add(ScreenPoint(all[0]));
            }
            var path = new List<Vector2> { points[0] };
            for (int k = 0; k < FramesOnTarget; k++) path.Add(points[0]);
            for (int i = 1; i < points.Count; i++)
            {
                bool gap = false;
                for (int k = 1; k <= FramesPerMove; k++)
                {
                    Vector2 p = Vector2.Lerp(points[i - 1], points[i], (float)k / FramesPerMove);
                    if (k < FramesPerMove && !HitsCollider(p)) gap = true;
                    path.Add(p);
                    if (k == FramesPerMove - 1 && !gap) path.Add(FreePoint(points[i - 1], points[i]));
                }
                for (int k = 0; k < FramesOnTarget; k++) path.Add(points[i]);
            }
            Touches(path.ToArray(), 0);
            return true;
        }

        // A key held for one frame (a KeyCode name such as "F", "C", "Escape"); that frame runs now.
        public static void Key(string key)
        {
            var state = new Input.FrameState();
            state.keys.Add(Input.ParseKey(key));
            Input.Enqueue(state);
            RunQueuedInput();
        }

        // Queues a touch along the given points (Began, Moved/Stationary..., Ended at the last point) and runs those frames.
        static void Touches(Vector2[] path, int fingerId)
        {
            for (int i = 0; i <= path.Length; i++)
            {
                Vector2 p = path[Math.Min(i, path.Length - 1)];
                Vector2 prev = i == 0 ? p : path[Math.Min(i - 1, path.Length - 1)];
                TouchPhase phase = i == 0 ? TouchPhase.Began : i == path.Length ? TouchPhase.Ended : p == prev ? TouchPhase.Stationary : TouchPhase.Moved;
                var state = new Input.FrameState();
                state.touches.Add(new Touch { fingerId = fingerId, position = p, deltaPosition = p - prev, phase = phase, tapCount = 1 });
                Input.Enqueue(state);
            }
            RunQueuedInput();
        }

        static void RunQueuedInput()
        {
            while (Input.Queued > 0) Frame();
        }

        // ---- screen points ----

        // UI under a screen-space canvas: the centre of its rectangle in pixels; any other object: its place through Camera.main.
        internal static Vector2 ScreenPoint(GameObject go)
        {
            Canvas.FitScreenCanvases();
            var canvas = go.GetComponentInParent<Canvas>();
            if (go.transform is RectTransform rt && canvas != null)
            {
                var corners = new Vector3[4];
                rt.GetWorldCorners(corners);
                Vector3 c = (corners[0] + corners[2]) * 0.5f;
                Canvas root = RootCanvas(canvas);
                if (root.renderMode == RenderMode.WorldSpace)
                {
                    Camera cam = root.worldCamera != null ? root.worldCamera : Camera.main;
                    return cam != null ? (Vector2)cam.WorldToScreenPoint(c) : (Vector2)c;
                }
                return c;
            }
            Camera main = Camera.main;
            Vector3 w = go.transform.position;
            var col = go.GetComponent<Collider>();
            if (col != null && col.enabled) w = col.bounds.center;
            return main != null ? (Vector2)main.WorldToScreenPoint(w) : (Vector2)w;
        }

        static Canvas RootCanvas(Canvas c)
        {
            Canvas root = c;
            for (Transform t = c.transform.parent; t != null; t = t.parent)
            {
                var p = t.GetComponent<Canvas>();
                if (p != null) root = p;
            }
            return root;
        }

        static bool HitsCollider(Vector2 screen)
        {
            Camera cam = Camera.main;
            if (cam == null) return false;
            return Physics.Raycast(new Ray(cam.ScreenToWorldPoint(screen), cam.transform.forward), out _);
        }

        // A screen point near the line a-b that hits no collider (the mid point pushed sideways, then the screen corners).
        static Vector2 FreePoint(Vector2 a, Vector2 b)
        {
            Vector2 mid = (a + b) * 0.5f, side = new Vector2(-(b - a).y, (b - a).x).normalized;
            foreach (float d in new[] { 0f, 60f, -60f, 150f, -150f, 300f, -300f })
            {
                Vector2 p = mid + side * d;
                if (!HitsCollider(p)) return p;
            }
            return Vector2.zero;
        }

        // ---- hooks into the engine loop ----

#pragma warning disable CA2255 // B's hooks must be in place before the first frame, whoever starts the engine
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void InstallHooks()
        {
            EngineLoop.BeforeUpdate += () =>
            {
                Input.BeginFrame();
                Canvas.FitScreenCanvases();
                UnityWebRequest.PollAll();
                VideoPlayer.TickAll();
            };
            EngineLoop.OnReset += () =>
            {
                Input.Reset();
                AudioSource.Played.Clear();
                Animator.TriggersSet.Clear();
                VideoPlayer.ResetAll();
                UnityWebRequest.ResetAll();
            };
        }
    }
}
