// The UnityEngine stand-in's text console, standing in for screen, mouse and keyboard.
//
// Use: the Launcher calls TextConsole.Start(Console.In, Console.Out) before PlayerLoop.Run. Lines are read on a
// background thread; one command is applied a frame, at the frame's start on the main thread (blank and # lines are
// skipped):
//   show                the open UI forms (active objects with a component derived from UIFormLogic) and their
//                       active widgets, one a line: path from the form's root, kind and value (an Image the code
//                       tinted other than white: its colour, position and width, as the screen shows a bar or swatch)
//   click PATH [KEY...] pointer enter, down, up and click on the object, as a mouse click (EventTrigger entries too),
//                       with the keys (e.g. LeftControl, LeftShift) held during it
//   rclick PATH [KEY...] the same with the right mouse button (a context menu on a tree row)
//   type PATH TEXT      selects the InputField, sets its text (onValueChanged) and ends the edit (onEndEdit);
//                       TEXT is the rest of the line, "" for an empty text
//   toggle PATH on|off  Toggle.isOn
//   choose PATH INDEX   Dropdown.value
//   slide PATH VALUE    Slider or Scrollbar value
//   drag PATH DX [DY]   a left-button drag of the object from its position by DX, DY screen pixels (potential drag,
//                       begin drag, four drag steps, end drag), the pointer following it
//   key NAME...         holds the keys (KeyCode names: Escape, Return, LeftControl S, F5, 1...) during one frame
//   wait SECONDS        applies no further command until that much unscaled time has passed
//   quit                Application.Quit
// While a file dialog is open (the comdlg32 stand-in, stubs/Native/comdlg32.c, blocks the calling thread), the console
// prints `[dialog] open "TITLE" PATTERNS` or `[dialog] save "TITLE" PATTERNS "DEFAULT NAME"` and the next command
// answers it:
//   file PATH           chooses PATH (relative paths from the working folder); an open dialog asks again for a
//                       missing file
//   cancel              closes the dialog without a choice
// `wait` waits as ever; other commands are refused until the dialog is answered; the end of the input cancels it.
// PATH is slash-separated names (a name with spaces in double quotes): the last is the object's own, the others
// are its ancestors' in order, e.g. LoginForm/LoginBtn; case and "(Clone)" are ignored. The open forms are searched
// from the most recently opened one, then the other active objects. A last name ending in #N (as `show` prints
// widgets that share a path) takes the Nth match.
// When the input ends, the console quits once the commands before the end are applied, so a piped script needs no quit.
// Output: "> command" for each command applied, "error: ..." for an unknown command or no match, "[form] Name
// opened" / "closed", and for forms named *Dialog* or *Tip* their non-empty texts once they settle and when they
// change. The log goes to standard output (Debug), and to the writer too when that is not Console.Out.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class TextConsole
    {
        private sealed class Form
        {
            public string Name;
            public int Order;
            public string Seen;
            public string Printed;
        }

        private const string EndOfInput = "\0end of input";

        private static readonly Dictionary<GameObject, Form> s_Forms = new Dictionary<GameObject, Form>(ReferenceEqualityComparer.Instance);
        private static readonly Dictionary<Type, bool> s_IsFormType = new Dictionary<Type, bool>();
        private static ConcurrentQueue<string> s_Commands = new ConcurrentQueue<string>();
        private static TextWriter s_Output;
        private static int s_OpenCount;
        private static float s_WaitUntil;
        private static GameObject s_Hovered;
        private static readonly DialogAnswerer s_DialogAnswerer = AnswerDialog;

        /// <summary>Starts the console: commands from input, output to output (null: Console.Out).</summary>
        public static void Start(TextReader input, TextWriter output)
        {
            Stop();
            TextWriter stdout = System.Console.Out;
            s_Output = output == null || output == stdout ? stdout : TextWriter.Synchronized(output);
            PlayerLoop.OnFrameStart += OnFrameStart;
            SolraDorSetDialogAnswerer(s_DialogAnswerer);
            if (s_Output != stdout) Application.logMessageReceivedThreaded += OnLog;
            ConcurrentQueue<string> queue = s_Commands;
            new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) queue.Enqueue(line);
                queue.Enqueue(EndOfInput);
            }) { IsBackground = true, Name = "TextConsole input" }.Start();
        }

        /// <summary>Stops the console and forgets its queue, forms and pending wait.</summary>
        public static void Stop()
        {
            PlayerLoop.OnFrameStart -= OnFrameStart;
            Application.logMessageReceivedThreaded -= OnLog;
            s_Commands = new ConcurrentQueue<string>();
            s_Forms.Clear();
            s_WaitUntil = 0f;
            s_Hovered = null;
        }

        private static void Write(string line) => s_Output?.WriteLine(line);

        private static void Error(string message) => Write("error: " + message);

        private static void OnLog(string condition, string stackTrace, LogType type) =>
            Write(type == LogType.Log ? condition : type == LogType.Warning ? "Warning: " + condition : type + ": " + condition);

        private static void OnFrameStart()
        {
            ScanForms();
            if (Time.unscaledTime < s_WaitUntil) return;
            string line;
            do
            {
                if (!s_Commands.TryDequeue(out line)) return;
                if (line == EndOfInput)
                {
                    Write("> quit (end of input)");
                    Application.Quit();
                    return;
                }
                line = line.Trim();
            }
            while (line.Length == 0 || line[0] == '#');
            Write("> " + line);
            try
            {
                Apply(line);
            }
            catch (Exception e)
            {
                Error(e.Message);
                Debug.LogException(e);
            }
        }

        #region Commands

        private static void Apply(string line)
        {
            string rest = line;
            string verb = Token(ref rest).ToLowerInvariant();
            switch (verb)
            {
                case "show":
                    Show();
                    break;
                case "click":
                case "rclick":
                    if (Find(Token(ref rest), typeof(Transform)) is Transform target && HoldModifiers(rest))
                        Click(target.gameObject, verb == "click" ? PointerEventData.InputButton.Left : PointerEventData.InputButton.Right);
                    break;
                case "type":
                    if (Find(Token(ref rest), typeof(InputField)) is InputField field && Usable(field))
                    {
                        string text = rest.Trim();
                        if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"') text = text.Substring(1, text.Length - 2);
                        if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(field.gameObject);
                        field.ActivateInputField();
                        field.text = text;
                        field.DeactivateInputField();
                    }
                    break;
                case "toggle":
                    if (Find(Token(ref rest), typeof(Toggle)) is Toggle toggle && Usable(toggle))
                    {
                        string state = Token(ref rest).ToLowerInvariant();
                        if (state == "on" || state == "off") toggle.isOn = state == "on";
                        else Error("toggle takes on or off");
                    }
                    break;
                case "choose":
                    if (Find(Token(ref rest), typeof(Dropdown)) is Dropdown dropdown && Usable(dropdown))
                    {
                        if (int.TryParse(Token(ref rest), NumberStyles.Integer, CultureInfo.InvariantCulture, out int index) && index >= 0 && index < dropdown.options.Count)
                            dropdown.value = index;
                        else Error("choose takes an option index from 0 to " + (dropdown.options.Count - 1));
                    }
                    break;
                case "slide":
                    if (Find(Token(ref rest), typeof(Selectable), typeof(Slider), typeof(Scrollbar)) is Selectable bar && Usable(bar))
                    {
                        if (!float.TryParse(Token(ref rest), NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) Error("slide takes a number");
                        else if (bar is Slider slider) slider.value = value;
                        else ((Scrollbar)bar).value = value;
                    }
                    break;
                case "drag":
                    if (Find(Token(ref rest), typeof(Transform)) is Transform dragged) Drag(dragged.gameObject, rest);
                    break;
                case "key":
                    var keys = new List<KeyCode>();
                    for (string name = Token(ref rest); name.Length > 0; name = Token(ref rest))
                    {
                        if (name.Length == 1 && char.IsDigit(name[0])) keys.Add(KeyCode.Alpha0 + (name[0] - '0'));
                        else if (char.IsLetter(name[0]) && Enum.TryParse(name, true, out KeyCode key)) keys.Add(key);
                        else Error("no key named " + name);
                    }
                    Input.HoldKeys(keys.ToArray());
                    break;
                case "wait":
                    if (float.TryParse(Token(ref rest), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) s_WaitUntil = Time.unscaledTime + seconds;
                    else Error("wait takes a number of seconds");
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Error("unknown command '" + verb + "' (show, click, rclick, type, toggle, choose, slide, drag, key, wait, quit)");
                    break;
            }
        }

        /// <summary>Holds the keys (KeyCode names) in rest from now to the end of this frame, so that a click sees them; false after an error line for an unknown one.</summary>
        private static bool HoldModifiers(string rest)
        {
            var keys = new List<KeyCode>();
            for (string name = Token(ref rest); name.Length > 0; name = Token(ref rest))
            {
                if (!char.IsLetter(name[0]) || !Enum.TryParse(name, true, out KeyCode key))
                {
                    Error("no key named " + name);
                    return false;
                }
                keys.Add(key);
            }
            Input.HoldKeysNow(keys.ToArray());
            return true;
        }

        /// <summary>A mouse click as the input module sends it: the pointer moves onto the object, presses and releases.</summary>
        private static void Click(GameObject target, PointerEventData.InputButton button)
        {
            GameObject down = ExecuteEvents.GetEventHandler<IPointerDownHandler>(target);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (down == null && clickHandler == null)
            {
                Error("nothing handles a click on " + PathOf(target, null));
                return;
            }
            if ((clickHandler ?? down).GetComponent<Selectable>() is Selectable widget && !Usable(widget)) return;
            EventSystem system = EventSystem.current;
            var data = new PointerEventData(system)
            {
                button = button,
                position = Input.mousePosition,
                pointerEnter = target,
                eligibleForClick = true,
                clickCount = 1,
                clickTime = Time.unscaledTime
            };
            List<GameObject> left = Chain(s_Hovered), entered = Chain(target);
            foreach (GameObject go in left)
                if (!entered.Contains(go)) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            // The object that takes the pointer's enter gets it again on a second click, as the input module may have
            // moved the hover to whatever its raycast finds under the unmoved mouse since the last click.
            GameObject enterHandler = ExecuteEvents.GetEventHandler<IPointerEnterHandler>(target);
            foreach (GameObject go in entered)
            {
                if (!left.Contains(go) || go == enterHandler) ExecuteEvents.Execute(go, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(go);
            }
            s_Hovered = target;

            data.pressPosition = data.position;
            if (system != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject) system.SetSelectedGameObject(null, data);
            GameObject press = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? clickHandler;
            data.pointerPress = press;
            data.rawPointerPress = target;
            data.pointerClick = clickHandler;
            ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
            if (press != null && press == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
                ExecuteEvents.Execute(press, data, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>
        /// A left-button drag as the input module sends it: the object that handles drags gets the potential drag and
        /// the begin drag at the object's position, then drags as the pointer moves by dx, dy in four steps, then the end
        /// drag. On a screen-space overlay canvas a world position is a screen position.
        /// </summary>
        private static void Drag(GameObject target, string rest)
        {
            if (!float.TryParse(Token(ref rest), NumberStyles.Float, CultureInfo.InvariantCulture, out float dx))
            {
                Error("drag takes DX [DY] in pixels");
                return;
            }
            string second = Token(ref rest);
            float.TryParse(second.Length > 0 ? second : "0", NumberStyles.Float, CultureInfo.InvariantCulture, out float dy);
            GameObject handler = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (handler == null)
            {
                Error("nothing handles a drag on " + PathOf(target, null));
                return;
            }
            Vector2 start = target.transform.position, move = new Vector2(dx, dy);
            Input.SetMousePosition(start);
            var data = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = start,
                pressPosition = start,
                pointerEnter = target,
                rawPointerPress = target,
                pointerDrag = handler
            };
            ExecuteEvents.Execute(handler, data, ExecuteEvents.initializePotentialDrag);
            data.dragging = true;
            ExecuteEvents.Execute(handler, data, ExecuteEvents.beginDragHandler);
            const int steps = 4;
            for (int i = 1; i <= steps; i++)
            {
                Vector2 position = start + move * i / steps;
                data.delta = position - data.position;
                data.position = position;
                Input.SetMousePosition(position);
                ExecuteEvents.Execute(handler, data, ExecuteEvents.dragHandler);
            }
            data.dragging = false;
            ExecuteEvents.Execute(handler, data, ExecuteEvents.endDragHandler);
        }

        /// <summary>The object and its ancestors, the object first; empty for none.</summary>
        private static List<GameObject> Chain(GameObject go)
        {
            var chain = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) chain.Add(t.gameObject);
            return chain;
        }

        private static bool Usable(Selectable widget)
        {
            if (widget.IsInteractable()) return true;
            Error(PathOf(widget.gameObject, null) + " is not interactable");
            return false;
        }

        /// <summary>Takes the next word, or a double-quoted string, off the front of rest.</summary>
        private static string Token(ref string rest)
        {
            rest = rest.TrimStart();
            if (rest.Length == 0) return string.Empty;
            int end;
            string token;
            if (rest[0] == '"')
            {
                end = rest.IndexOf('"', 1);
                if (end < 0) end = rest.Length;
                token = rest.Substring(1, end - 1);
                end++;
            }
            else
            {
                end = rest.IndexOfAny(new[] { ' ', '\t' });
                if (end < 0) end = rest.Length;
                token = rest.Substring(0, end);
            }
            rest = end < rest.Length ? rest.Substring(end) : string.Empty;
            return token;
        }

        #endregion

        #region Finding

        /// <summary>The first component of type (of one of kinds, when given) on an active object that path matches, or null after an error line.</summary>
        private static Component Find(string path, Type type, params Type[] kinds)
        {
            string[] names = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            // A last name ending in #N takes the Nth match, as `show` numbers widgets of one path.
            int nth = 1, hash = names.Length > 0 ? names[^1].LastIndexOf('#') : -1;
            if (hash > 0 && int.TryParse(names[^1].Substring(hash + 1), out nth)) names[^1] = names[^1].Substring(0, hash);
            if (names.Length > 0)
            {
                foreach (GameObject go in SearchOrder())
                {
                    if (!Matches(go, names)) continue;
                    foreach (Component c in go.GetComponents(type))
                        if ((kinds.Length == 0 || Array.Exists(kinds, k => k.IsInstanceOfType(c))) && --nth == 0) return c;
                }
            }
            string what = kinds.Length > 0 ? string.Join(" or ", kinds.Select(k => k.Name)) : type == typeof(Transform) ? "object" : type.Name;
            Error("no active " + what + " matches '" + path + "'");
            return null;
        }

        private static IEnumerable<GameObject> SearchOrder()
        {
            // Each object once, so that #N counts the forms' widgets only once.
            var seen = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
            foreach (KeyValuePair<GameObject, Form> form in s_Forms.OrderByDescending(p => p.Value.Order).ToList())
                if (form.Key != null && form.Key.activeInHierarchy)
                    foreach (GameObject go in Lifecycle.Descendants(form.Key, false))
                        if (seen.Add(go)) yield return go;
            foreach (GameObject go in Lifecycle.SceneObjects())
                if (go.activeInHierarchy && seen.Add(go)) yield return go;
        }

        private static bool Matches(GameObject go, string[] names)
        {
            int i = names.Length - 1;
            if (!NameIs(go, names[i])) return false;
            for (Transform t = go.transform.parent; t != null && i > 0; t = t.parent)
                if (NameIs(t.gameObject, names[i - 1])) i--;
            return i == 0;
        }

        private static bool NameIs(GameObject go, string name) => string.Equals(ShortName(go), name, StringComparison.OrdinalIgnoreCase);

        private static string ShortName(GameObject go) => go.name.EndsWith("(Clone)", StringComparison.Ordinal) ? go.name.Substring(0, go.name.Length - 7) : go.name;

        /// <summary>The names from below root (or from the scene root) down to go.</summary>
        private static string PathOf(GameObject go, GameObject root)
        {
            var names = new List<string>();
            for (Transform t = go.transform; t != null && (root == null || t.gameObject != root); t = t.parent) names.Add(ShortName(t.gameObject));
            names.Reverse();
            return string.Join("/", names);
        }

        #endregion

        #region Forms

        private static bool IsForm(GameObject go)
        {
            foreach (Component c in go.GetComponents<MonoBehaviour>())
            {
                Type type = c.GetType();
                if (!s_IsFormType.TryGetValue(type, out bool isForm))
                {
                    for (Type t = type.BaseType; t != null && !isForm; t = t.BaseType) isForm = t.Name == "UIFormLogic";
                    s_IsFormType[type] = isForm;
                }
                if (isForm) return true;
            }
            return false;
        }

        /// <summary>Reports the forms that opened or closed since the last frame, and the settled texts of dialogs and tips.</summary>
        private static void ScanForms()
        {
            var open = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
            foreach (GameObject go in Lifecycle.SceneObjects())
                if (go.activeInHierarchy && IsForm(go)) open.Add(go);
            foreach (KeyValuePair<GameObject, Form> pair in s_Forms.ToList())
            {
                if (open.Contains(pair.Key)) continue;
                s_Forms.Remove(pair.Key);
                Write("[form] " + pair.Value.Name + " closed");
            }
            foreach (GameObject go in open)
            {
                if (!s_Forms.TryGetValue(go, out Form form))
                {
                    s_Forms[go] = form = new Form { Name = ShortName(go), Order = ++s_OpenCount };
                    Write("[form] " + form.Name + " opened");
                }
                if (!form.Name.Contains("Dialog") && !form.Name.Contains("Tip")) continue;
                string texts = string.Join(" | ", go.GetComponentsInChildren<Text>().Where(t => t.isActiveAndEnabled && t.text.Length > 0).Select(t => Quote(t.text)));
                if (texts.Length > 0 && texts == form.Seen && texts != form.Printed)
                {
                    Write("[form] " + form.Name + ": " + texts);
                    form.Printed = texts;
                }
                form.Seen = texts;
            }
        }

        private static void Show()
        {
            if (s_Forms.Count == 0) Write("(no open UI forms)");
            foreach (KeyValuePair<GameObject, Form> form in s_Forms.OrderBy(p => p.Value.Order))
            {
                Write(form.Value.Name + ":");
                var lines = new List<KeyValuePair<string, string>>();
                foreach (GameObject go in Lifecycle.Descendants(form.Key, false).Skip(1))
                {
                    string value = Describe(go, form.Key);
                    if (value != null) lines.Add(new KeyValuePair<string, string>(PathOf(go, form.Key), value));
                }
                for (int i = 0, n = 1; i < lines.Count; i++, n = 1)
                    for (int j = i + 1; j < lines.Count; j++)
                        if (lines[j].Key == lines[i].Key) lines[j] = new KeyValuePair<string, string>(lines[j].Key + "#" + ++n, lines[j].Value);
                int width = Math.Min(40, lines.Count > 0 ? lines.Max(l => l.Key.Length) : 0);
                foreach (KeyValuePair<string, string> line in lines) Write("  " + line.Key.PadRight(width) + "  " + line.Value);
            }
        }

        /// <summary>The widget on go and its value; texts under a widget are its label (button, toggle, clickable) or left out.</summary>
        private static string Describe(GameObject go, GameObject root)
        {
            Component widget = Widget(go);
            if (widget == null)
            {
                for (Transform t = go.transform.parent; t != null && t.gameObject != root; t = t.parent)
                    if (Widget(t.gameObject) != null) return null;
                Text text = go.GetComponent<Text>();
                if (text != null && text.isActiveAndEnabled) return "text " + Quote(text.text);
                Image image = go.GetComponent<Image>();
                if (image == null || !image.isActiveAndEnabled || image.color == Color.white) return null;
                Color32 c = image.color;
                RectTransform rect = go.GetComponent<RectTransform>();
                return $"image #{c.r:X2}{c.g:X2}{c.b:X2}" + (rect == null ? string.Empty : FormattableString.Invariant($" at {rect.anchoredPosition.x:0.#} width {rect.sizeDelta.x:0.#}"));
            }
            string disabled = widget is Selectable s && !s.IsInteractable() ? " (disabled)" : string.Empty;
            switch (widget)
            {
                case InputField field:
                    return "input " + Quote(field.text) + disabled;
                case Dropdown dropdown:
                    string chosen = dropdown.value >= 0 && dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : string.Empty;
                    return "dropdown " + dropdown.value + " " + Quote(chosen) + " [" + string.Join("|", dropdown.options.Select(o => o.text)) + "]" + disabled;
                case Slider slider:
                    return "slider " + slider.value.ToString(CultureInfo.InvariantCulture) + disabled;
                case Scrollbar scrollbar:
                    return "scrollbar " + scrollbar.value.ToString(CultureInfo.InvariantCulture) + disabled;
            }
            string label = string.Join(" | ", go.GetComponentsInChildren<Text>().Where(t => t.isActiveAndEnabled && t.text.Length > 0).Select(t => Quote(t.text)));
            string kind = widget is Toggle toggle ? "toggle " + (toggle.isOn ? "on" : "off") : widget is Button ? "button" : "clickable";
            return kind + (label.Length > 0 ? " " + label : string.Empty) + disabled;
        }

        private static Component Widget(GameObject go)
        {
            Component clickable = null;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is InputField || c is Dropdown || c is Slider || c is Scrollbar || c is Toggle || c is Button) return c;
                if (c is IPointerClickHandler && (!(c is Behaviour b) || b.isActiveAndEnabled)) clickable ??= c;
            }
            return clickable;
        }

        private static string Quote(string text) => "\"" + text.Replace("\r", string.Empty).Replace("\n", "\\n") + "\"";

        #endregion

        #region File dialog

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int DialogAnswerer(int save, [MarshalAs(UnmanagedType.LPUTF8Str)] string title, [MarshalAs(UnmanagedType.LPUTF8Str)] string filter,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string defaultName, [MarshalAs(UnmanagedType.LPUTF8Str)] string note, IntPtr answer, int answerSize);

        [DllImport("Comdlg32.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SolraDorSetDialogAnswerer(DialogAnswerer answerer);

        /// <summary>Shows the open or save dialog and takes the next commands until one answers it: 1 with the path in answer, or 0.</summary>
        private static int AnswerDialog(int save, string title, string filter, string defaultName, string note, IntPtr answer, int answerSize)
        {
            ConcurrentQueue<string> queue = s_Commands;
            if (note != null) Write("[dialog] " + note);
            Write("[dialog] " + (save != 0 ? "save " : "open ") + Quote(title) + " " + filter + (save != 0 ? " " + Quote(defaultName) : string.Empty));
            while (true)
            {
                string line;
                while (!queue.TryDequeue(out line)) Thread.Sleep(10);
                if (line == EndOfInput)
                {
                    Write("> cancel (end of input)");
                    queue.Enqueue(EndOfInput);
                    return 0;
                }
                line = line.Trim();
                if (line.Length == 0 || line[0] == '#') continue;
                Write("> " + line);
                string rest = line;
                string verb = Token(ref rest).ToLowerInvariant();
                if (verb == "cancel") return 0;
                if (verb == "wait" && float.TryParse(Token(ref rest), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                {
                    Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0f, seconds)));
                    continue;
                }
                string path = rest.Trim();
                if (path.Length >= 2 && path[0] == '"' && path[path.Length - 1] == '"') path = path.Substring(1, path.Length - 2);
                byte[] bytes = Encoding.UTF8.GetBytes(path + "\0");
                if (verb == "file" && path.Length > 0 && bytes.Length <= answerSize)
                {
                    Marshal.Copy(bytes, 0, answer, bytes.Length);
                    return 1;
                }
                Error("the dialog takes file PATH or cancel");
            }
        }

        #endregion
    }
}
