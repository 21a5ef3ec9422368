// Plays the engine's part for the light-show script: builds the scene in code, sends Start, then
// reads typed commands, one a line, until the input ends (see README.md).
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using VLB;

public static class program
{
    // One fixed step, the script's cue step.
    public const float step = 0.01f;

    static VolumetricLightBeam[] beams()
    {
        VolumetricLightBeam[] b = new VolumetricLightBeam[2];
        for (int i = 0; i < b.Length; i++)
        {
            b[i] = new VolumetricLightBeam();
            b[i].color = new Color(1, 1, 1);
        }
        return b;
    }

    static Toggle toggle(bool on, Action changed)
    {
        Toggle t = new Toggle();
        // The value is set before any listener is added, so building a control fires nothing; a
        // listener added first would run here, as the stub's isOn changes from its default false
        // to true.
        t.isOn = on;
        if (changed != null)
            t.onValueChanged.AddListener(v => changed());
        return t;
    }

    /// <summary>
    /// Per-beam and play toggles start on with no listener, so setting one only changes what the
    /// script later reads.
    /// </summary>
    static Toggle[] toggles(int n)
    {
        Toggle[] t = new Toggle[n];
        for (int i = 0; i < n; i++)
            t[i] = toggle(true, null);
        return t;
    }

    /// <summary>
    /// A new slider starts at 0 and fires only when a set value differs after clamping to 0..1, so
    /// "slider 0" on a fresh scene runs no handler.
    /// </summary>
    static Slider slider(Action changed)
    {
        Slider s = new Slider();
        s.onValueChanged.AddListener(v => changed());
        return s;
    }

    // A UI image whose rect has its pivot at its centre, placed at that screen point.
    static Image image(float width, float height, float x, float y)
    {
        GameObject go = new GameObject();
        RectTransform rt = new RectTransform();
        rt.sizeDelta = new Vector2(width, height);
        rt.position = new Vector3(x, y, 0);
        // Image.rectTransform casts the transform to RectTransform, so without this swap that cast
        // would throw.
        go.transform = rt;
        return go.AddComponent<Image>();
    }

    // The scene the script expects, wired as in the editor; Start is not sent yet.
    public static main build()
    {
        main m = new main();
        m.vfacemono = beams();
        m.tfacemono = toggles(2);
        m.vfacergb = beams();
        m.tfacergb = toggles(2);
        m.vfacemh = beams();
        m.tfacemh = toggles(2);
        m.vroom = beams();
        m.troom = toggles(2);
        m.vback = beams();
        m.tback = toggles(2);
        // Each RGB beam starts four addresses above the one before, and the two face mono beams
        // sit on adjacent ones; every array has one entry per beam of its group.
        m.dmxadrroom = new uint[] { 1, 5 };
        m.dmxadrback = new uint[] { 9, 13 };
        m.dmxadrfacergb = new uint[] { 17, 21 };
        m.dmxadrfacemono = new uint[] { 25, 26 };
        m.tallc = toggle(true, m.allc);
        m.tallr = toggle(true, m.allr);
        m.tallf = toggle(true, m.allf);
        m.tallmh = toggle(true, m.allmh);
        m.recons = new Toggle[8];
        for (int i = 0; i < m.recons.Length; i++)
        {
            // A for loop's variable is one variable shared by all iterations, so each lambda
            // captures its own copy; capturing i would make every toggle send "onrec8".
            string name = "onrec" + i;
            m.recons[i] = toggle(false, () => m.SendMessage(name));
        }
        m.plays = toggles(8);
        m.slider = slider(m.intensitychange);
        m.screenheight = slider(m.onscreenh);
        m.roomlight = slider(m.onroolmlight);
        m.rdatas = image(800, 100, 400, 650);
        m.rtdatas = m.rdatas.rectTransform;
        m.rdatas2 = image(800, 160, 400, 500);
        m.rtdatas2 = m.rdatas2.rectTransform;
        // Centred at (1000, 200), the palette covers 872 to 1128 across and 72 to 328 up, so a
        // pointer at (882, 92) lies 10 and 20 pixels into it.
        m.colpal = image(256, 256, 1000, 200);
        // A plain gradient, red across and green up, so that a pick tells where it landed.
        Texture2D palette = new Texture2D(256, 256);
        for (int x = 0; x < 256; x++)
            for (int y = 0; y < 256; y++)
                palette.SetPixel(x, y, new Color(x / 255f, y / 255f, 0));
        m.colpal.sprite = Sprite.Create(palette, new Rect(0, 0, 256, 256), new Vector2(0.5f, 0.5f));
        m.E = new Text();
        m.E2 = new Text();
        m.error = new Text();
        m.screen = new GameObject();
        m.tpos = new GameObject();
        m.rlight = new Light();
        m.AS = new AudioSource();
        // 441000 samples at 44100 Hz make a 10 s mono clip of zeros, which bounds how far run can
        // move the play head.
        m.AS.clip = AudioClip.Create("silence", 441000, 1, 44100, false);
        return m;
    }

    // Calls one of the script's messages; what it throws is logged, as the engine does, and the
    // loop goes on.
    static void send(main m, string message)
    {
        try
        {
            m.SendMessage(message);
        }
        catch (Exception e)
        {
            log(e);
        }
    }

    static void log(Exception e)
    {
        // The stub's SendMessage invokes with DoNotWrapExceptions, so the type named here is the
        // script's own exception, not a TargetInvocationException.
        Console.WriteLine(e.GetType().Name + ": " + e.Message);
    }

    // One fixed step of the player loop; the play head stops at the clip's end.
    public static void run(main m)
    {
        // The key-down and key-up flags set by hold or release are seen by both FixedUpdate and
        // Update of this step, and endstep clears them only after both.
        send(m, "FixedUpdate");
        if (m.AS.isPlaying)
        {
            // With the 10 s clip, a time of 9.995 moves to 10 rather than 10.005, and the source
            // pauses there.
            m.AS.time = Math.Min(m.AS.time + step, m.AS.clip.length);
            if (m.AS.time >= m.AS.clip.length)
                m.AS.Pause();
        }
        send(m, "Update");
        Input.endstep();
    }

    static float number(string s)
    {
        // Invariant culture makes "0.5" read as one half whatever the machine's locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static string show(object v)
    {
        switch (v)
        {
            case VolumetricLightBeam b:
                // Floats fall through to the default case, so a beam prints as, say, "intensity
                // 1.2 color 1 0 0 1".
                return "intensity " + show(b.intensityGlobal) + " color " + show(b.color);
            case Color c:
                return show(c.r) + " " + show(c.g) + " " + show(c.b) + " " + show(c.a);
            case Slider s:
                return show(s.value);
            case Toggle t:
                return t.isOn.ToString();
            case Text t:
                return t.text;
            case Light l:
                return show(l.intensity);
            case GameObject g:
                return show(g.transform.localPosition.x) + " " + show(g.transform.localPosition.y) + " " + show(g.transform.localPosition.z);
            default:
                return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }

    // One typed command: see README.md.
    public static void command(main m, string line)
    {
        // Runs of spaces count as one; a blank line does nothing.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return;
        // The four built-in words are checked before the script's names; a missing argument, as in
        // "mouse 5", throws IndexOutOfRangeException to the caller.
        switch (w[0])
        {
            case "mouse":
                Input.mousePosition = new Vector3(number(w[1]), number(w[2]), 0);
                return;
            case "hold":
                // Key names parse case-insensitively, so "hold space" presses KeyCode.Space.
                Input.press(Enum.Parse<KeyCode>(w[1], true));
                return;
            case "release":
                Input.release(Enum.Parse<KeyCode>(w[1], true));
                return;
            case "wait":
                // Seconds become whole steps by rounding: "wait 1" runs 100 steps, "wait 0.004"
                // none.
                for (int i = (int)Math.Round(number(w[1]) / step); i > 0; i--)
                    run(m);
                return;
        }
        // Only public parameterless methods declared on main itself are commands, so inherited
        // members are not; the call is not caught here, so its exception reaches the caller.
        if (typeof(main).GetMethod(w[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes) != null)
        {
            m.SendMessage(w[0]);
            return;
        }
        // Fields, private ones too, name the state to print or the control to set.
        FieldInfo f = typeof(main).GetField(w[0], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (f == null)
            throw new ArgumentException("unknown command " + w[0]);
        object v = f.GetValue(m);
        int next = 1;
        // A whole-number second word picks an element, so "troom 1 false" sets the second room
        // toggle; an index past the end throws from GetValue, and "troom false" keeps the array
        // and fails as not a control.
        if (v is Array a && w.Length > 1 && int.TryParse(w[1], out int index))
        {
            v = a.GetValue(index);
            next = 2;
        }
        if (w.Length > next)
        {
            // Controls are set as a user would, so that their events fire.
            if (v is Slider s)
                s.value = number(w[next]);
            else if (v is Toggle t)
                t.isOn = bool.Parse(w[next]);
            else
                throw new ArgumentException(w[0] + " is not a control");
        }
        else if (v is Array all)
            foreach (object e in all)
                Console.WriteLine(show(e));
        else
            Console.WriteLine(show(v));
    }

    static void Main()
    {
        // Start is sent once, after the wiring and before any command.
        main m = build();
        send(m, "Start");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                // A bad word, an unknown name or an exception from the script is logged, and the
                // next line is read.
                command(m, line);
            }
            catch (Exception e)
            {
                log(e);
            }
        }
    }
}
