// The start: loads MainMenu, then reads the player's commands from standard input, one a line,
// running one frame at 60 per second after each (show prints after its frame; see README.md).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Start();
        string line;
        // ReadLine gives null at the end of input, which ends the program; every other line, blank
        // ones included, goes to Run.
        while ((line = Console.ReadLine()) != null)
            Run(line);
    }

    public static void Start()
    {
        // The scene builders must be registered before LoadScene can look MainMenu up by name, so
        // Start has to run before any command.
        Scenes.Register();
        Host.LoadScene("MainMenu");
    }

    public static void Run(string line)
    {
        // RemoveEmptyEntries drops runs of spaces, so an empty or all-space line yields no words
        // and returns before any frame runs.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        // Every command advances one frame except wait, which runs its seconds times 60, rounded:
        // wait 0.5 gives 30 frames and wait 0 gives none.
        int frames = 1;
        switch (words[0])
        {
            case "click":
                // The optional third word is the 1-based match among active buttons with that
                // name; without it the first match is clicked.
                Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                break;
            case "press":
                Press(new Vector2(Number(words[1]), Number(words[2])));
                break;
            case "release":
                Host.Release();
                break;
            case "escape":
                Host.Back();
                break;
            case "pause":
            case "resume":
                // Both words share one call: true for pause, false for resume.
                Host.Pause(words[0] == "pause");
                break;
            case "wait":
                frames = (int)Math.Round(Number(words[1]) * 60);
                break;
            case "show":
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
        for (int i = 0; i < frames; i++)
            Host.Frame(1 / 60f);
        if (words[0] == "show")
            Show();
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static void Click(string name, int nth)
    {
        // Matches keep FindActive's order and Skip(nth - 1) steps past the earlier ones, so nth 2
        // takes the second, and nth of 1 or less takes the first.
        UnityEngine.UI.Button button = Host.FindActive<UnityEngine.UI.Button>().Where(b => b.gameObject.name == name).Skip(nth - 1).FirstOrDefault();
        if (button == null)
            Console.WriteLine("no active button " + name + " " + nth);
        else
            button.onClick.Invoke();
    }

    // As the event system would: the active touch zone under the pointer gets the tap.
    static void Press(Vector2 screenPoint)
    {
        // The press reaches Host before the hit test, so it is recorded even when there is no
        // camera or no zone is hit.
        Host.Press(screenPoint);
        Camera camera = Camera.main;
        if (camera == null)
            return;
        Vector3 world = camera.ScreenToWorldPoint(screenPoint);
        // Rows are tried in FindActive order; the first whose zone holds the point gets OnClick
        // and later rows are not tested.
        foreach (RowGroup row in Host.FindActive<RowGroup>())
        {
            Vector3 local = row.touchZone.InverseTransformPoint(world);
            // In the zone's local space its area is x from -0.5 to 0.5 and y from 0 to 1, a unit
            // square with its pivot at the bottom centre; an inactive zone never takes the tap.
            if (row.touchZone.gameObject.activeInHierarchy && local.x >= -0.5f && local.x <= 0.5f && local.y >= 0 && local.y <= 1)
            {
                row.OnClick();
                return;
            }
        }
    }

    static void Show()
    {
        // Texts faded to zero alpha are left out, while every active button is listed.
        foreach (UnityEngine.UI.Text text in Host.FindActive<UnityEngine.UI.Text>())
            if (text.color.a > 0)
                Console.WriteLine("text " + text.gameObject.name + ": " + text.text);
        foreach (UnityEngine.UI.Button button in Host.FindActive<UnityEngine.UI.Button>())
            Console.WriteLine("button " + button.gameObject.name);
        Camera camera = Camera.main;
        if (camera == null)
            return;
        foreach (Key key in Host.FindActive<Key>())
        {
            Color color = key.GetComponent<SpriteRenderer>().color;
            Vector3 size = key.transform.lossyScale;
            // A key's pivot is its bottom centre, so its corners lie half its width to each side
            // and its full height up. With the 3-unit camera at the origin, a 1 x 1 key at (-1.5,
            // -3) spans 0,0 to 100,100.
            Vector3 low = camera.WorldToScreenPoint(key.transform.position + new Vector3(-size.x / 2, 0));
            Vector3 high = camera.WorldToScreenPoint(key.transform.position + new Vector3(size.x / 2, size.y));
            // Only visible keys whose span overlaps the screen's height print: the top above 0 and
            // the bottom below pixelHeight.
            if (color.a > 0 && high.y > 0 && low.y < camera.pixelHeight)
                Console.WriteLine(FormattableString.Invariant($"key lane {key.column} {ColorName(color)} from {low.x:0},{low.y:0} to {high.x:0},{high.y:0}"));
        }
    }

    static string ColorName(Color c)
    {
        // The first named Key colour within the tolerance wins; any other colour prints as rgb
        // with two decimals.
        string name = Same(c, Key.NormalColor) ? "black" : Same(c, Key.StartColor) ? "start" : Same(c, Key.ErrorColor) ? "red" : Same(c, Key.LongColor) ? "long"
            : FormattableString.Invariant($"rgb({c.r:0.00},{c.g:0.00},{c.b:0.00})");
        // Alpha is not part of the match, so a half-faded NormalColor prints as black alpha 0.50.
        return c.a < 1 ? FormattableString.Invariant($"{name} alpha {c.a:0.00}") : name;
    }

    /// <summary>
    /// The three channel differences must add up to less than 0.01; alpha is ignored.
    /// </summary>
    static bool Same(Color a, Color b) => Math.Abs(a.r - b.r) + Math.Abs(a.g - b.g) + Math.Abs(a.b - b.b) < 0.01f;
}
