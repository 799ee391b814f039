// Plays the engine's part for the game's scripts: connects the controllers, opens the first scene, and
// turns each input line into frames with those buttons, axes, sticks and gyros held, then prints the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Game
{
    /// <summary>
    /// Any argument but right, left or pad ends the run with exit code 2 before anything starts.
    /// The screen is printed once the first scene is open, then again after each line that Run
    /// accepts.
    /// </summary>
    public static void Main(string[] args)
    {
        if (args.Any(a => a != "right" && a != "left" && a != "pad"))
        {
            Console.Error.WriteLine("usage: example [right|left|pad]...");
            Environment.Exit(2);
        }
        Start(args);
        Console.Write(Screen());
        // Engine.quit is tested before ReadLine, so no further line is read once a frame has quit.
        for (string line; !Engine.quit && (line = Console.ReadLine()) != null;)
        {
            if (Run(line)) Console.Write(Screen());
        }
    }

    /// <summary>Each controller in joystick order: right or left for a Joy-Con half, pad for a gamepad.</summary>
    public static void Start(params string[] controllers)
    {
        if (controllers.Length == 0) controllers = new[] { "right", "right" };
        Engine.Reset();
        Input.Connect(controllers.Select(c => c == "pad" ? "Generic Gamepad" : "Wireless Gamepad").ToArray());
        // Pads get a joystick name but no Joycon, so jcN in an input line counts Joy-Cons only:
        // with "pad left", jc0 is the left half, the second joystick.
        JoyconManager.Instance.j = controllers.Where(c => c != "pad").Select(c => new Joycon(c == "left")).ToList();
        // Reset cleared the scenes, so they are registered again before Open, which refuses a name
        // it doesn't know.
        Scenes.Register();
        Engine.Open("MainMenu");
    }

    /// <summary>Runs one input line; false when it was skipped or refused.</summary>
    public static bool Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # return false, so Main prints no screen for them.
        if (words.Length == 0 || words[0].StartsWith("#")) return false;
        if (words[0] == "click" && words.Length == 2)
        {
            MenuManager menu = Object.FindObjectOfType<MenuManager>();
            // Only public parameterless methods declared on MenuManager itself count as buttons;
            // inherited ones such as StopAllCoroutines are not found.
            MethodInfo method = typeof(MenuManager).GetMethod(words[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes);
            if (menu is null || method is null)
            {
                Console.Error.WriteLine(menu is null ? "this scene has no menu" : "no such button: " + words[1]);
                return false;
            }
            method.Invoke(menu, null);
            words = new[] { "1" };
        }
        if (!int.TryParse(words[0], out int frames))
        {
            Console.Error.WriteLine("not an input line: " + line);
            return false;
        }
        var buttons = new List<string>();
        var axes = new Dictionary<string, float>();
        // One entry per connected Joy-Con; a Joy-Con that the line doesn't name holds no button, a
        // centred stick and a zero gyro for these frames.
        var joycons = JoyconManager.Instance.j.Select(_ => (buttons: new List<Joycon.Button>(), stick: new float[2], gyro: Vector3.zero)).ToArray();
        try
        {
            foreach (string word in words.Skip(1))
            {
                string[] parts = word.Split('=');
                // Only a word with exactly one = has values, read as comma-separated floats:
                // Horizontal=0.5 sets that axis to 0.5.
                float[] values = parts.Length == 2 ? parts[1].Split(',').Select(float.Parse).ToArray() : null;
                if (word.StartsWith("jc"))
                {
                    int dot = word.IndexOf('.');
                    // ref writes into the array's tuple itself rather than a copy. The number sits
                    // between jc and the first dot; a missing dot, a bad number or an index past
                    // the connected Joy-Cons throws, and the line is refused.
                    ref var joycon = ref joycons[int.Parse(word.Substring(2, dot - 2))];
                    string what = parts[0].Substring(dot + 1);
                    // A stick takes two values and a gyro three; any other name must spell a
                    // Joycon.Button exactly, as in jc1.SHOULDER_1.
                    if (what == "stick") joycon.stick = new[] { values[0], values[1] };
                    else if (what == "gyro") joycon.gyro = new Vector3(values[0], values[1], values[2]);
                    else joycon.buttons.Add(Enum.Parse<Joycon.Button>(what));
                }
                else if (values != null) axes[parts[0]] = values[0];
                else buttons.Add(word);
            }
        }
        catch (Exception)
        {
            // Any failure in parsing refuses the whole line before a single frame runs.
            Console.Error.WriteLine("not an input line: " + line);
            return false;
        }
        // A count of zero or less runs no frame yet returns true, so the screen is printed again.
        for (int frame = 0; frame < frames && !Engine.quit; frame++)
        {
            // The same buttons are handed over on every frame, so GetButtonDown holds only on the
            // line's first frame, and not even then if the previous line held that button too.
            Input.SetFrame(buttons, axes);
            for (int i = 0; i < joycons.Length; i++)
            {
                JoyconManager.Instance.j[i].SetFrame(joycons[i].buttons, joycons[i].stick, joycons[i].gyro);
            }
            Engine.Frame();
        }
        return true;
    }

    /// <summary>The scene as text: its name, each Text, Slider and shown Image, each pickup and each bear.</summary>
    public static string Screen()
    {
        var screen = new StringBuilder($"== {SceneManager.GetActiveScene().name} ==\n");
        foreach (Component component in Object.FindObjectsOfType<Component>())
        {
            // Only components of live objects are found, so hidden HUD slots print nothing; a
            // disabled Image falls through to null, and an Image with no sprite prints shown.
            string shown = component switch
            {
                Text text => $"\"{text.text}\"",
                Slider slider => slider.value.ToString("0.#"),
                Image image when image.enabled => image.sprite?.name ?? "shown",
                PowerUp pickup => $"at {pickup.transform.position} turned {pickup.transform.rotation.eulerAngles.y:0}",
                Vehicle bear => $"at {bear.transform.position} speed {bear.rb.velocity.magnitude:0} "
                    + $"lives {bear.GetComponent<BearInfo>().lives} stamina {bear.stamina:0}",
                _ => null
            };
            if (shown != null) screen.Append(PathOf(component.transform)).Append(": ").AppendLine(shown);
        }
        return screen.ToString();
    }

    /// <summary>
    /// A root gives its own name; otherwise the names from the root down are joined by /, as in
    /// Canvas/HUD1/Bounce.
    /// </summary>
    static string PathOf(Transform t) => t.parent is null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;
}
