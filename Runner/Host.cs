// Stand-in for the device and Unity's host: loads a scene, runs frames, turns commands into input, prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    /// <summary>
    /// Set by "hold" and cleared by "release"; a release sends a click only when it is on the same
    /// object that is held here, as a real button press would need.
    /// </summary>
    static GameObject held;

    /// <summary>Resets the engine (everything destroyed, clock at 0), loads the scene and runs one frame.</summary>
    public static void Start(string scene)
    {
        // Clears tweens, engine, scenes, loaders, saved prefs, pressed keys, the tap flag and the
        // held object first, so a new run starts with no leftover input or hold from the one
        // before; the one Step at the end gives the loaded scene a frame before the first command.
        DG.Tweening.DOTween.KillAll(false);
        Engine.Reset();
        SceneManager.Reset();
        Loader.Reset();
        PlayerPrefs.Reload();
        Input.down.Clear();
        Input.tap = false;
        held = null;
        SceneManager.LoadNow(scene);
        Step();
    }

    /// <summary>Runs one command; returns what it printed (also written to stdout).</summary>
    public static string Run(string commandLine)
    {
        // Console output is sent through a Tee, both to the previous writer and into cap, so a
        // command's text is shown and also returned; the finally block puts the previous writer
        // back even when Exec throws.
        var old = Console.Out;
        var cap = new StringWriter();
        Console.SetOut(new Tee(old, cap));
        try { Exec(commandLine.Trim()); }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("error: bad arguments: " + commandLine); }
        catch (Exception e) { Debug.LogException(e); }
        finally { Console.SetOut(old); }
        return cap.ToString();
    }

    /// <summary>
    /// Runs each line in turn and joins what each one printed.
    /// </summary>
    public static string Run(params string[] lines)
    {
        var sb = new StringBuilder();
        foreach (var l in lines) sb.Append(Run(l));
        return sb.ToString();
    }

    /// <summary>
    /// One frame is always 1/30 s; "wait" turns seconds into frames with the same 30.
    /// </summary>
    static void Step() => Engine.Frame(1f / 30);

    static void Exec(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return;
        int sp = line.IndexOf(' ');
        // The command is the first word; rest is everything after the first space, trimmed, so
        // object names may contain spaces.
        string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        var nums = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        GameObject g;
        switch (cmd)
        {
            case "wait":
                // For example "wait 0.5" gives round(15) = 15 frames, while "wait 0.01" gives
                // round(0.3) = 0 and runs no frame.
                for (int i = (int)Math.Round(float.Parse(rest, Inv) * 30); i > 0; i--) Step();
                break;
            case "tap":
                if ((g = Find(rest)) != null) Tap(g, Center(g));
                break;
            case "tapat":
                var p = new Vector2(float.Parse(nums[0], Inv), float.Parse(nums[1], Inv));
                // A tap on empty space still runs one frame with Input.tap set, so code that polls
                // the tap flag sees it.
                if ((g = HitTest(p)) != null) Tap(g, p); else { Console.WriteLine("nothing at " + rest); TapFrame(); }
                break;
            case "hold":
                if ((g = Find(rest)) == null) break;
                // Only enter and down are sent here; up, exit and the click come from a later
                // "release".
                Press(g, Data(Center(g)));
                held = g;
                TapFrame();
                break;
            case "release":
                if ((g = Find(rest)) == null) break;
                Lift(g, Data(Center(g)), held == g);
                held = null;
                Step();
                break;
            case "drag":
                if (nums.Length < 5) { Console.WriteLine("error: drag OBJ X1 Y1 X2 Y2"); break; }
                // The last four tokens are the coordinates and all tokens before them form the
                // name, e.g. "drag Big Knob 0 0 60 0" finds "Big Knob".
                if ((g = Find(string.Join(" ", nums.Take(nums.Length - 4)))) == null) break;
                var f = nums.Skip(nums.Length - 4).Select(x => float.Parse(x, Inv)).ToArray();
                Drag(g, new Vector2(f[0], f[1]), new Vector2(f[2], f[3]));
                break;
            case "key":
                // Key names match case-insensitively; the key counts as down for exactly one
                // frame.
                if (!Enum.TryParse<KeyCode>(rest, true, out var k)) { Console.WriteLine("error: unknown key '" + rest + "'"); break; }
                Input.down.Add(k);
                Step();
                Input.down.Clear();
                break;
            case "screen": PrintScreen(); break;
            case "world": PrintWorld(); break;
            default: Console.WriteLine("error: unknown command '" + cmd + "'"); break;
        }
    }

    /// <summary>
    /// Input.tap is true for exactly one frame.
    /// </summary>
    static void TapFrame() { Input.tap = true; Step(); Input.tap = false; }

    static PointerEventData Data(Vector2 p) => new PointerEventData { position = p };

    static void Tap(GameObject g, Vector2 p)
    {
        var d = Data(p);
        Press(g, d);
        // The whole enter, down, up, click, exit sequence is sent before the frame runs.
        Lift(g, d, true);
        TapFrame();
    }

    static void Press(GameObject g, PointerEventData d)
    {
        Send<IPointerEnterHandler>(g, h => h.OnPointerEnter(d));
        Send<IPointerDownHandler>(g, h => h.OnPointerDown(d));
    }

    static void Lift(GameObject g, PointerEventData d, bool click)
    {
        Send<IPointerUpHandler>(g, h => h.OnPointerUp(d));
        if (click) Send<IPointerClickHandler>(g, h => h.OnPointerClick(d));
        Send<IPointerExitHandler>(g, h => h.OnPointerExit(d));
    }

    static void Drag(GameObject g, Vector2 a, Vector2 b)
    {
        var d = Data(a);
        Press(g, d);
        // A frame passes between the press and the start of the drag.
        TapFrame();
        Send<IBeginDragHandler>(g, h => h.OnBeginDrag(d));
        const int steps = 6;
        for (int i = 1; i <= steps; i++)
        {
            // The path is split into six equal moves, each followed by a frame; from (0,0) to
            // (60,0) the positions are 10, 20 ... 60 and each delta is 10.
            var np = a + (b - a) * ((float)i / steps);
            d.delta = np - d.position;
            d.position = np;
            Send<IDragHandler>(g, h => h.OnDrag(d));
            Step();
        }
        Send<IEndDragHandler>(g, h => h.OnEndDrag(d));
        // No click after a drag.
        Lift(g, d, false);
        Step();
    }

    /// <summary>Calls the handlers on the first object up the hierarchy that has an enabled one.</summary>
    static void Send<T>(GameObject g, Action<T> call) where T : class, IEventSystemHandler
    {
        for (var t = g.transform; t != null; t = t.parent)
        {
            // Components that are not Behaviours count as enabled; a transform with no such
            // handler passes the event on to its parent.
            var hs = t.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
            if (hs.Length == 0) continue;
            foreach (var h in hs)
                try { call(h); } catch (Exception e) { Debug.LogException(e); }
            return;
        }
    }

    static Vector2 Center(GameObject g)
    {
        // UI objects use the centre of their rect; other objects are projected through the main
        // camera, or fall back to (0,0) when there is none.
        if (g.transform is RectTransform rt) return rt.TransformPoint(rt.rect.center);
        return Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(g.transform.position) : Vector2.zero;
    }

    /// <summary>The topmost (last in hierarchy order) raycast-target Graphic under the point.</summary>
    static GameObject HitTest(Vector2 p)
    {
        GameObject hit = null;
        // Later hits overwrite earlier ones, so the last match in ActiveObjects order is returned.
        foreach (var o in Engine.ActiveObjects()) if (o is Graphic gr && gr.Raycast(p, null)) hit = gr.gameObject;
        return hit;
    }

    static IEnumerable<GameObject> Active() => Engine.ActiveObjects().OfType<GameObject>();

    /// <summary>Hierarchy path as shown and matched by the runner: Unity's "(Clone)" suffix left out.</summary>
    static string Path(GameObject g)
    {
        var s = Plain(g.name);
        for (var t = g.transform.parent; t != null; t = t.parent) s = Plain(t.name) + "/" + s;
        return s;
    }

    /// <summary>
    /// 7 is the length of "(Clone)".
    /// </summary>
    static string Plain(string n) => n.EndsWith("(Clone)") ? n.Substring(0, n.Length - 7) : n;

    /// <summary>An active object by hierarchy path, or by a name unique among active objects.</summary>
    static GameObject Find(string s)
    {
        // A name with '/' is compared to the full path; otherwise either the raw name or the name
        // without "(Clone)" matches.
        var m = Active().Where(g => s.Contains('/') ? Path(g) == s : g.name == s || Plain(g.name) == s).ToList();
        // Several matches for a path return the first one; a plain name must match exactly one
        // object.
        if (m.Count == 1 || m.Count > 1 && s.Contains('/')) return m[0];
        Console.WriteLine(m.Count == 0 ? "error: no active object '" + s + "'" : "error: " + m.Count + " active objects named '" + s + "', use a path");
        return null;
    }

    static void PrintScreen()
    {
        foreach (var o in Engine.ActiveObjects())
        {
            // Only enabled behaviours under some Canvas are printed; anything else is skipped.
            if (!(o is Behaviour b) || !b.isActiveAndEnabled || b.GetComponentInParent<Canvas>() == null) continue;
            var path = Path(b.gameObject);
            switch (o)
            {
                case Text t: Console.WriteLine("text " + path + ": " + t.text.Replace("\n", "\\n")); break;
                case Button bt: Console.WriteLine("button " + path + " interactable=" + bt.IsInteractable()); break;
                case Toggle tg: Console.WriteLine("toggle " + path + " isOn=" + tg.isOn); break;
                // Images appear only while partly filled, e.g. fillAmount 0.5 prints "fill=0.50".
                case Image im when im.fillAmount < 1: Console.WriteLine("image " + path + " fill=" + im.fillAmount.ToString("0.00", Inv)); break;
            }
        }
    }

    static void PrintWorld()
    {
        foreach (var g in Active())
        {
            var r = g.GetComponent<Renderer>();
            var c = g.GetComponent<Collider>();
            var cam = g.GetComponent<Camera>();
            if (r == null && c == null && cam == null) continue;
            var p = g.transform.position;
            // The enabled flag is the renderer's if there is one, otherwise the collider's,
            // otherwise the camera's.
            Console.WriteLine(string.Format(Inv, "{0} ({1:0.00}, {2:0.00}, {3:0.00}) enabled={4}", Path(g), p.x, p.y, p.z, r != null ? r.enabled : c != null ? c.enabled : cam.enabled));
        }
    }

    /// <summary>
    /// Only the single-char and string writes are overridden; the other TextWriter writes of the
    /// base class end up in these, so both targets get the same text.
    /// </summary>
    sealed class Tee : TextWriter
    {
        readonly TextWriter a, b;
        public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
        public override Encoding Encoding => Encoding.UTF8;
        public override void Write(char value) { a.Write(value); b.Write(value); }
        public override void Write(string value) { a.Write(value); b.Write(value); }
    }
}
