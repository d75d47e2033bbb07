/*
 * Drives the game from standard input: Main loads the scene through Start, then for each line
 * echoes it, runs it through Command and prints Report, so each command is followed by a snapshot
 * of what the player sees. Command turns a line into input state, a run of frames or, through
 * Click, a reflective call of a public method on a scene component. Every command except wait and
 * a blank line then runs exactly one frame. A failing command prints its message and skips that
 * report, and the loop goes on until input ends, when the saved values are written to disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Does the engine's part: loads the scene, runs its frames and takes a player's taps and button clicks
// from standard input, one command a line, printing after each what the player would see.
public static class Program
{
    static void Main()
    {
        // Load rebuilds the scene at once, waking the root objects (Awake, OnEnable), and the
        // first Frame then sends Start and the first Update, so the opening report already shows
        // started scripts.
        Start();
        Report();
        string line;
        // ReadLine gives null at the end of input, which ends the session.
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                Command(line);
                Report();
            }
            catch (Exception e)
            {
                // The exception may come from the game's own method as well as from parsing, since
                // Click invokes without wrapping; either way Report is skipped and the next line
                // is read.
                Console.WriteLine("cannot use \"" + line + "\": " + e.Message);
            }
        }
        // Saved values reach the file only here, so a session cut off before input ends keeps none
        // of its changes.
        PlayerPrefs.Save();
    }

    public static void Start()
    {
        Engine.Load(Scene.Build);
        Engine.Frame();
    }

    // "Type.Method [arg]" clicks a button; "touch X" holds a finger at x X, "release" lifts it; "wait S" runs S seconds.
    public static void Command(string line)
    {
        // Runs of spaces are ignored; a blank line returns before any frame runs, though Main
        // still prints a report.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        if (words[0] == "touch")
        {
            Input.held = true;
            // The finger stays down across later commands until release; y is always 0.
            Input.mousePosition = new Vector3(Number(words), 0);
        }
        else if (words[0] == "release")
            Input.held = false;
        else if (words[0] == "wait")
        {
            // Runs round(S / 0.02) frames, so "wait 1" is 50 frames; the return skips the single
            // frame the other commands add.
            Engine.Run(Number(words));
            return;
        }
        else
            Click(words);
        Engine.Frame();
    }

    static float Number(string[] words)
    {
        // Invariant culture makes "0.5" parse the same on every machine; a missing or unparsable
        // number throws, and Main prints the message.
        if (words.Length < 2 || !float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value))
            throw new ArgumentException(words[0] + " needs a number");
        return value;
    }

    static void Click(string[] words)
    {
        string[] call = words[0].Split('.');
        // Only a name with exactly one dot is looked up, and only among types in the game's
        // assembly, the one holding GameManager.
        Type type = call.Length == 2 ? typeof(GameManager).Assembly.GetType(call[0]) : null;
        Component target = type == null ? null : Engine.Objects.Select(o => o.GetComponent(type)).FirstOrDefault(c => c != null);
        // DeclaredOnly keeps inherited methods such as GetComponent from counting as buttons.
        MethodInfo method = target == null ? null : type.GetMethod(call[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        if (method == null)
            throw new ArgumentException("there is no button " + words[0] + " (try Type.Method, touch X, release or wait S)");
        // HomeUI methods whose names begin with Store, other than Store itself, are refused.
        if (target is HomeUI && call[1] != "Store" && call[1].StartsWith("Store"))
            throw new ArgumentException(words[0] + " is called by the app store after a paid purchase, and there is no store here");
        // For "HomeUI.Sound 0.5" the slider is set to 0.5 before Sound runs, so the method reads
        // the new value.
        if (target is HomeUI home && call[1] == "Sound")
            home.volSlider.value = Number(words);
        // Every parameter receives the same scene object, the one named by the second word;
        // without a second word or a matching object the entry is null and the click is refused.
        object[] args = method.GetParameters().Select(p => (object)Engine.Objects.FirstOrDefault(o => words.Length > 1 && o.name == words[1])).ToArray();
        if (args.Contains(null))
            throw new ArgumentException(words[0] + " needs the name of an object in the scene");
        method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    static IEnumerable<T> Shown<T>() where T : Component
    {
        // Engine.Objects already leaves prefabs out; this also drops inactive objects and those
        // without the component.
        return Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null);
    }

    public static void Report()
    {
        // Texts under an object named Canvas are the enemies' health labels, which the enemy lines
        // further down print instead.
        foreach (var text in Shown<UnityEngine.UI.Text>().Where(t => t.text != "" && t.transform.parent?.gameObject.name != "Canvas"))
            Console.WriteLine("  " + text.gameObject.name + ": " + text.text + (text.color.Equals(Color.white) ? "" : " (" + text.color + ")"));
        foreach (var image in Shown<UnityEngine.UI.Image>().Where(i => !i.color.Equals(Color.white)))
            Console.WriteLine("  " + image.gameObject.name + ": " + image.color);
        Console.WriteLine("  shown: " + string.Join(", ", Scene.shown.Where(g => g.activeInHierarchy).Select(g => g.name)));
        GameObject player = GameObject.Find("Player");
        Console.WriteLine("  cannon at " + player.transform.position + ", shade " + (GameObject.Find("Shade").GetComponent<SpriteRenderer>().enabled ? "on" : "off")
            + ", tokens " + GameManager.lotteryTickets + ", stored coins " + PlayerPrefs.GetInt("coin", 0) + ", level " + PlayerPrefs.GetInt("level", 1) + ", volume " + AudioListener.volume);
        foreach (var enemy in Shown<Enemy>())
            Console.WriteLine("  " + enemy.gameObject.name + " at " + enemy.transform.position + ", health " + enemy.healthText.text + ", " + enemy.GetComponent<SpriteRenderer>().color);
        // Animators with no bool set yet are left out.
        foreach (var anim in Shown<Animator>().Where(a => a.bools.Count > 0))
            Console.WriteLine("  " + anim.gameObject.name + " animator: " + string.Join(", ", anim.bools.Select(b => b.Key + "=" + b.Value)));
    }
}
