// The start: a console program doing the engine player's part, and no more. It makes each
// scene's objects in code with blank placeholder sprites and silent clips, calls Start once and
// Update every frame on the active scripts, takes taps and keys from standard input, changes
// scenes and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the whole run in static state: GameObject.all holds the objects, started holds the scripts
/// already given Start, and the sprite arrays are shared by every scene that Load builds.
/// </summary>
public static class Player
{
    private static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
    /// <summary>
    /// Gives one blank sprite to each character of CharParent.fontList, named by that character, so
    /// the sprite SetText picks by index reads back as the same character, and tiles read back as
    /// their ids.
    /// </summary>
    private static Sprite[] font = Blanks<Sprite>(CharParent.fontList.Length, i => CharParent.fontList[i].ToString());
    private static Sprite[] tiles = Blanks<Sprite>(256, i => i.ToString());
    private static Sprite[] icons = Blanks<Sprite>(2, i => i == 0 ? "human" : "computer");

    public static void Main()
    {
        // Frames run only on wait, click and press, so nothing updates between commands; the loop
        // ends when standard input does.
        Begin("logo");
        string line;
        while ((line = Console.ReadLine()) != null)
            Command(line);
    }

    // A new run: every object is dropped and the scene is made.
    public static void Begin(string scene)
    {
        // Unlike a scene change in Frame, this also drops the kept objects. Resetting frameCount
        // makes the first line printed read as 0 scene, then the scene name.
        GameObject.all.Clear();
        Time.frameCount = 0;
        Load(scene);
    }

    public static void Command(string line)
    {
        // Runs of spaces count as one. A blank line gives no word and is skipped, like a line
        // starting with #.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (word.Length == 0 || word[0].StartsWith("#"))
            return;
        switch (word[0]) {
        case "wait":
            // Wait 0 runs no frame; a missing count throws out of Main, since nothing catches it.
            for (int i = 0; i < int.Parse(word[1]); i++)
                Frame();
            break;
        case "click":
            // Screen pixels with the origin at the bottom left, (120,200) being the world origin,
            // as Make places buttons, so a click at a button's pixel falls in its collider.
            Input.mousePosition = new Vector3(float.Parse(word[1]), float.Parse(word[2]), 0.0f);
            Input.mouseDown = true;
            Frame();
            break;
        case "press":
            Input.buttonDown = word[1];
            Frame();
            break;
        case "show":
            // Children of a CharParent or BGParent are skipped, because Draws prints them in their
            // parent's line; an object with no Draws result prints nothing.
            foreach (GameObject o in GameObject.all.Where(o => o.activeInHierarchy && !DrawsThroughChildren(o.transform.parent))) {
                string draws = Draws(o);
                // Each grid row after the first printed line is prefixed with the frame and three
                // spaces, so every output line starts with the frame number.
                if (draws != null)
                    Print(o.name + " " + Pixels(o.transform.position) + " " + draws.Replace("\n", "\n" + Time.frameCount + "   "));
            }
            break;
        default:
            Print("unknown command: " + line);
            break;
        }
    }

    public static void Frame()
    {
        // Counted before any script runs, so the first frame after Begin is frame 1.
        Time.frameCount++;
        // Every Start runs before any Update; a script on an inactive object gets no Start until a
        // frame finds it active.
        foreach (MonoBehaviour m in Scripts())
            if (started.Add(m))
                Call(m, "Start");
        // Takes a fresh list and checks activeInHierarchy again for each script, because an
        // earlier Start or Update may have switched objects on or off.
        foreach (MonoBehaviour m in Scripts())
            if (m.gameObject.activeInHierarchy)
                Call(m, "Update");
        Input.mouseDown = false;
        Input.buttonDown = null;
        // The new scene is built only after every Update of this frame, keeping what Kept says to
        // keep; its scripts get Start on the next frame.
        if (Application.levelToLoad != null) {
            string scene = Application.levelToLoad;
            Application.levelToLoad = null;
            GameObject.all.RemoveAll(o => !Kept(o));
            Load(scene);
        }
    }

    // What an object draws: a sprite's name (with its colour where that is not white), a Text's
    // text, a CharParent's text as it reads, a BGParent's tile ids as rows, top row first.
    public static string Draws(GameObject o)
    {
        Text text = o.GetComponent<Text>();
        SpriteRenderer sr = o.GetComponent<SpriteRenderer>();
        if (text != null)
            return "\"" + text.text + "\"";
        if (!DrawsThroughChildren(o.transform))
            return sr != null && sr.enabled ? Name(sr) + Tint(sr.color) : null;
        // Finds the children by scanning every object. A renderer counts only while it is enabled
        // and its object is activeSelf, so characters cleared by ClrText and chips dropped by
        // ChangeScr vanish.
        var shown = GameObject.all.Select(c => c.GetComponent<SpriteRenderer>())
            .Where(c => c != null && c.transform.parent == o.transform && c.gameObject.activeSelf && c.enabled).ToList();
        if (shown.Count == 0)
            return null;
        if (o.GetComponent<CharParent>() != null)
            return "\"" + string.Concat(shown.OrderBy(c => c.transform.localPosition.x).Select(Name)) + "\"" + Tint(shown[0].color);
        // Rows are grouped by y rounded to two decimals, so float drift in the 0.16 steps cannot
        // split a row. For example, a 3 x 2 grid with tile 1 at (0,0) and 34 at (2,1) gives a
        // newline, then - - 34, another newline, then 1 - -.
        return string.Concat(shown.GroupBy(c => Math.Round(c.transform.localPosition.y, 2)).OrderByDescending(row => row.Key)
            .Select(row => "\n" + string.Join(" ", row.OrderBy(c => c.transform.localPosition.x).Select(Name))));
    }

    // A CharParent and a BGParent draw through their children, which are shown with them.
    private static bool DrawsThroughChildren(Transform o)
    {
        return o != null && (o.gameObject.GetComponent<CharParent>() != null || o.gameObject.GetComponent<BGParent>() != null);
    }

    private static string Name(SpriteRenderer sr)
    {
        return sr.sprite == null ? "-" : sr.sprite.name;
    }

    private static string Tint(Color c)
    {
        // White at full alpha prints nothing; other colours keep up to three decimals, and alpha
        // keeps two.
        return c.r == 1 && c.g == 1 && c.b == 1 && c.a == 1 ? "" : string.Format(" ({0:0.###},{1:0.###},{2:0.###},{3:0.##})", c.r, c.g, c.b, c.a);
    }

    private static string Pixels(Vector3 p)
    {
        // The inverse of Make's placement: world (0.5,-0.5) becomes pixel (170,150).
        return "(" + (int)Math.Round(p.x * 100 + 120) + "," + (int)Math.Round(p.y * 100 + 200) + ")";
    }

    private static void Print(string line)
    {
        Console.WriteLine(Time.frameCount + " " + line);
    }

    private static IEnumerable<MonoBehaviour> Scripts()
    {
        // Takes the list at once, so scripts may make objects during a pass without breaking it;
        // scripts on inactive objects are left out.
        return GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
    }

    private static void Call(MonoBehaviour m, string method)
    {
        // Finds Start or Update whether it is public or private; a script without the method is
        // passed over.
        m.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(m, null);
    }

    private static bool Kept(GameObject o)
    {
        // An object is kept when it or any ancestor is flagged, so the bgm and se children stay
        // with a flagged SoundManager.
        return o.dontDestroyOnLoad || (o.transform.parent != null && Kept(o.transform.parent.gameObject));
    }

    private static T[] Blanks<T>(int count, Func<int, string> name) where T : UnityEngine.Object, new()
    {
        return Enumerable.Range(0, count).Select(i => new T { name = name(i) }).ToArray();
    }

    // An object at a screen pixel, drawing a blank placeholder sprite when it is given one.
    private static GameObject Make(string name, float x, float y, string sprite = null)
    {
        GameObject o = new GameObject(name);
        // Maps pixels to world at 0.01 unit a pixel around (120,200): pixel (170,40) becomes
        // (0.5,-1.6).
        o.transform.position = new Vector3((x - 120) * 0.01f, (y - 200) * 0.01f, 0.0f);
        if (sprite != null)
            o.AddComponent<SpriteRenderer>().sprite = new Sprite { name = sprite };
        return o;
    }

    private static T Make<T>(string name, float x, float y, string sprite = null) where T : MonoBehaviour, new()
    {
        return Make(name, x, y, sprite).AddComponent<T>();
    }

    // A button with a box collider of w x h pixels, tagged with its name.
    private static void Button(string name, float x, float y, float w = 64, float h = 24)
    {
        GameObject o = Make(name, x, y, name);
        o.tag = name;
        // OverlapPoint allows half the size each way from the centre, so a 64 x 24 button at
        // (120,40) takes taps from x 88 to 152 and from y 28 to 52.
        o.AddComponent<BoxCollider2D>().size = new Vector2(w * 0.01f, h * 0.01f);
    }

    private static void Label(string name, float x, float y)
    {
        Make<CharParent>(name, x, y).fontChr = font;
    }

    private static void Field(string name, float x, float y)
    {
        Make<BGParent>(name, x, y).chipChr = tiles;
    }

    private static Sprite[] Charas()
    {
        return Blanks<Sprite>(12, i => "chara" + i / 3 + "_" + i % 3);
    }

    private static void Load(string scene)
    {
        Print("scene " + scene);
        Make<FadeChange>("FadeChange", 120, 200, "fade");
        // Made only when no active object of that name exists, so a SoundManager that outlives the
        // scene change is reused, not doubled.
        if (GameObject.Find("SoundManager") == null) {
            SoundManager sound = Make<SoundManager>("SoundManager", 120, 200);
            sound.bgmtrack = Blanks<AudioClip>(13, i => "bgm" + i.ToString("D2"));
            sound.setrack = Blanks<AudioClip>(14, i => "se" + i.ToString("D2"));
            sound.bgmSource = Make("bgm", 120, 200).AddComponent<AudioSource>();
            sound.seSource = Make("se", 120, 200).AddComponent<AudioSource>();
            sound.bgmSource.transform.parent = sound.seSource.transform.parent = sound.transform;
        }
        switch (scene) {
        case "logo":
            Make<RogoTimer>("RogoTimer", 120, 200, "logo");
            break;
        case "title":
            Make<Title_ButtonCtrl>("Title_ButtonCtrl", 0, -16, "title_bg");
            Make("Copyright", 120, 16).AddComponent<Text>();
            Button("Button_Start", 120, 140, 96);
            Button("Button_STest", 120, 90, 96);
            break;
        case "stest":
            Make<STest_ButtonCtrl>("STest_ButtonCtrl", 0, -16, "stest_bg");
            Label("CharParent_STestNC", 40, 360);
            Label("CharParent_BGMNC", 40, 300);
            Label("CharParent_BGMTrack", 168, 300);
            Label("CharParent_SENC", 40, 200);
            Label("CharParent_SETrack", 168, 200);
            Button("Button_BPrev", 48, 260);
            Button("Button_BPlay", 120, 260);
            Button("Button_BNext", 192, 260);
            Button("Button_SPrev", 48, 160);
            Button("Button_SPlay", 120, 160);
            Button("Button_SNext", 192, 160);
            Button("Button_OK", 120, 40);
            break;
        case "ssel":
            Make<SSel_ButtonCtrl>("SSel_ButtonCtrl", 0, -16, "ssel_bg").iconChr = icons;
            Label("CharParent_StageNC", 80, 360);
            Field("BGParent_StageSel", 0, 0);
            Button("Button_SPrev", 20, 280, 32, 32);
            Button("Button_SNext", 220, 280, 32, 32);
            Label("CharParent_CharaNC", 48, 216);
            string[] charas = { "Button_Giko", "Button_Mona", "Button_Moraler", "Button_Ci" };
            for (int i = 0; i < 4; i++) {
                Button(charas[i], 30 + i * 60, 170, 48, 48);
                Make("CharaP_" + i, 30 + i * 60, 128, "human");
            }
            Button("Button_OK", 70, 40);
            Button("Button_Start", 170, 40);
            break;
        case "game":
            Game_Main game = Make<Game_Main>("Game_Main", 120, 200);
            game.charaChr = Charas();
            game.ciconChr = Blanks<Sprite>(4, i => "cicon" + i);
            game.piconChr = icons;
            game.diceChr = Blanks<Sprite>(6, i => "dice" + (i + 1));
            Field("BGParent_Main", 0, 0);
            for (int i = 0; i < 4; i++) {
                Make("Chara_" + i, 120, 200, "chara" + i + "_0");
                Make("Flag_" + i, 0, 0, "flag" + (i + 1));
                Label("CharParent_MCount_" + i, 8 + i % 2 * 120, 388 - i / 2 * 16);
            }
            Make("PopUpW", 120, 200, "popup_window");
            Make("PopUp_CIcon", 88, 200, "cicon0");
            Transform picon = Make("PopUp_PIcon", 0, 0, "human").transform;
            // Reparented after Make placed it, so localPosition is set again: (-0.32,0.24) from
            // PopUpW at (120,200) puts it at pixel (88,224).
            picon.parent = GameObject.Find("PopUpW").transform;
            picon.localPosition = new Vector3(-0.32f, 0.24f, 0.0f);
            Make("PopUp_SIcon", 112, 200, "cicon0");
            Make("PopUp_Dice", 152, 200, "dice1");
            Label("CharParent_PopUp", 120, 200);
            Label("CharParent_CountD", 120, 200);
            Button("Button_Pause", 212, 16, 48);
            Button("Button_Resume", 120, 240, 96);
            Button("Button_Quit", 120, 160, 96);
            break;
        case "result":
            Make<Result_ButtonCtrl>("Result_ButtonCtrl", 120, 200).charaChr = Charas();
            Label("CharParent_ResultNC", 72, 360);
            Field("BGParent_Podium", 48, 120);
            Make("Chara_0", 120, 192, "chara0_0");
            Make("Chara_1", 72, 176, "chara1_0");
            Make("Chara_2", 168, 160, "chara2_0");
            Make("Chara_3", 212, 128, "chara3_0");
            Button("Button_OK", 120, 40);
            break;
        }
    }
}
