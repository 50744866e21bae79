// The program's start, doing the host's part that Unity plays on a phone: it lays out the first scene, runs
// frames at 30 a second of game time, and turns typed commands into touches, clicks, keys and collisions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Lean.Touch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Start must run before the loop so the writers and scenes are in place. Each line of standard
    /// input is then one command, and ReadLine returning null at the end of input ends the program.
    /// </summary>
    public static void Main()
    {
        Host.Start(Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Host.Execute(line);
        }
    }
}

public static class Host
{
    /// <summary>
    /// Seconds of game time run after each command that acts on the game. This gives a click, swipe
    /// or landing frames to play out before the next command. wait, show and rejected commands
    /// return before it.
    /// </summary>
    const float Settle = 0.2f;
    /// <summary>
    /// The point where press and swipe put their finger down.
    /// </summary>
    static readonly Vector2 ScreenCenter = new Vector2(960f, 540f);

    /// <summary>
    /// Public so that Scenes writes its "loading scene" lines to the same writer as the commands.
    /// </summary>
    public static TextWriter Out = Console.Out;
    /// <summary>
    /// The platform the last land put the player on. It lives across commands and scene loads, and
    /// Land ignores it when it is not in the current platform list.
    /// </summary>
    static GameObject standing;

    /// <summary>
    /// loads Loading, as Unity does with the first scene, and runs the frames it takes to reach the menu
    /// </summary>
    public static void Start(TextWriter output)
    {
        // The writers are set before any scene is built, so the first "loading scene" line already
        // goes to the given output.
        Out = output;
        Engine.Output = output;
        Engine.Log = output;
        // Scenes are registered before LoadScene, which looks them up by name.
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
        Engine.RunFor(1f);
    }

    public static void Execute(string line)
    {
        // The line splits into at most two parts: the command word and everything after it, which
        // is trimmed below. So a path argument keeps any inner spaces.
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        // When only a command word is given, arg is null. Commands that parse a number then throw,
        // and the catch below reports it.
        string arg = words.Length > 1 ? words[1].Trim() : null;
        // Bad arguments and exceptions from game scripts during a command go to Engine.Report
        // instead of ending the input loop. The settle time below still runs after them.
        try
        {
            switch (words[0])
            {
                case "click": Click(arg); break;
                case "press": Press(Number(arg)); break;
                case "swipe": Swipe(Number(arg)); break;
                case "land": Land(arg); break;
                case "fall": Fall(); break;
                case "touch": Touch(arg); break;
                // wait has already run the time it was asked for, so it returns without adding
                // Settle. For example, "wait 2" runs 2 seconds, not 2.2.
                case "wait": Engine.RunFor(Number(arg)); return;
                case "key":
                    if (arg != "escape")
                    {
                        Out.WriteLine("only 'key escape' is known");
                        return;
                    }
                    Engine.PressKey(KeyCode.Escape);
                    break;
                // show only reads state, so no frames run after it.
                case "show": Show(); return;
                default:
                    Out.WriteLine("unknown command: " + words[0]);
                    return;
            }
        }
        catch (Exception e)
        {
            Engine.Report(e);
        }
        Engine.RunFor(Settle);
    }

    static float Number(string arg)
    {
        // InvariantCulture makes "0.5" parse with a dot, whatever the machine's locale is.
        return float.Parse(arg, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Builds "Root/Child/Leaf" by walking up the parents. This is the form Find takes, so paths
    /// printed by show can be fed back to click.
    /// </summary>
    static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            path = t.name + "/" + path;
        }
        return path;
    }

    static GameObject Find(string path)
    {
        // The first segment names a root object; the rest is passed whole to Transform.Find as a
        // relative path.
        string[] parts = path.Split(new[] { '/' }, 2);
        foreach (GameObject go in Engine.SceneObjects)
        {
            // If several roots share the name, the first one whose sub-path resolves wins. A path
            // that resolves under none of them returns null.
            if (go.transform.parent == null && go.name == parts[0])
            {
                Transform t = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
                if (t != null)
                {
                    return t.gameObject;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// clicks a button or flips a toggle, as a finger on an active, interactable control would
    /// </summary>
    static void Click(string path)
    {
        GameObject go = Find(path);
        // A missing object gives a null control, so the one check below covers both a bad path and
        // an object that is not a control.
        Selectable control = go == null ? null : go.GetComponent<Selectable>();
        if (!(control is Button || control is Toggle))
        {
            Out.WriteLine("no button or toggle at " + path);
            return;
        }
        if (!go.activeInHierarchy)
        {
            Out.WriteLine(path + " is not active");
            return;
        }
        bool interactable = control.interactable && control.enabled;
        // Walks from the control itself up through every ancestor. Any CanvasGroup with
        // interactable off makes the click refuse.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
            interactable = interactable && (group == null || group.interactable);
        }
        if (!interactable)
        {
            Out.WriteLine(path + " is not interactable");
            return;
        }
        // The control is selected before its action runs, as a tap would select it.
        EventSystem.current.SetSelectedGameObject(go);
        // A toggle is flipped rather than invoked. A button's onClick listeners are called
        // directly.
        if (control is Toggle)
        {
            ((Toggle)control).isOn = !((Toggle)control).isOn;
        }
        else
        {
            ((Button)control).onClick.Invoke();
        }
    }

    static void Press(float seconds)
    {
        // The finger stays down at the centre while the given seconds of frames run. For example,
        // "press 0.5" holds for half a second of game time.
        LeanFinger finger = LeanTouch.FingerDown(ScreenCenter);
        Engine.RunFor(seconds);
        LeanTouch.FingerUp(finger);
    }

    static void Swipe(float pixels)
    {
        LeanFinger finger = LeanTouch.FingerDown(ScreenCenter);
        // The finger moves over 15 frames, one fifteenth of the distance each. For example, "swipe
        // 300" moves 20 pixels a frame and ends at x 1260; a negative number swipes left. FingerUp
        // comes right after the last frame, and the settle time supplies the frames that follow.
        for (int i = 1; i <= 15; i++)
        {
            LeanTouch.FingerMove(finger, ScreenCenter + new Vector2(pixels * i / 15f, 0f));
            Engine.Frame();
        }
        LeanTouch.FingerUp(finger);
    }

    static GameObject Player()
    {
        // Prints a message when there is no player, so callers only need to return on null.
        GameObject player = GameObject.Find("Player");
        if (player == null)
        {
            Out.WriteLine("no player in this scene");
        }
        return player;
    }

    /// <summary>
    /// what the player can stand on, by x: the start point, steps, milestones and the destination;
    /// of two at one place the newer
    /// </summary>
    static List<GameObject> Platforms()
    {
        List<GameObject> platforms = new List<GameObject>();
        foreach (GameObject go in Engine.SceneObjects)
        {
            // Only active objects count. A platform is the object named StartPoint, anything with
            // a StepManager, or anything tagged MileStone or Destination.
            if (go.activeInHierarchy && (go.name == "StartPoint" || go.GetComponent<StepManager>() != null || go.tag == "MileStone" || go.tag == "Destination"))
            {
                // An earlier entry within 0.5 units in x is dropped for the one met later in
                // SceneObjects. For example, of two objects at x 10.0 and 10.3, only the second is
                // kept.
                platforms.RemoveAll(p => Mathf.Abs(p.transform.position.x - go.transform.position.x) < 0.5f);
                platforms.Add(go);
            }
        }
        // Sorted by ascending x, so index + 1 is the next platform to the right.
        platforms.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
        return platforms;
    }

    static void Collide(GameObject player, GameObject other)
    {
        // No physics runs here. Velocity is zeroed so the player does not keep moving after being
        // placed, and each side gets OnCollisionEnter with a Collision that names the other.
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        player.SendMessage("OnCollisionEnter", new Collision(other));
        other.SendMessage("OnCollisionEnter", new Collision(player));
    }

    /// <summary>
    /// the player comes down on a platform: N after the one it stands on (1 when not given), or, when it is
    /// not standing, the one under it (N after that one)
    /// </summary>
    static void Land(string arg)
    {
        GameObject player = Player();
        if (player == null)
        {
            return;
        }
        List<GameObject> platforms = Platforms();
        // IndexOf is -1 when nothing was landed on yet or when the recorded platform is not in
        // this scene's list.
        int from = platforms.IndexOf(standing);
        // The player also counts as not standing when its state is Nothing, even if a platform was
        // recorded.
        bool notStanding = player.GetComponent<PlayerManager>().State == PlayerState.Nothing || from < 0;
        if (notStanding)
        {
            from = 0;
            // Picks the platform nearest in x. The comparison is strict, so on a tie the earlier,
            // lower-x one stays.
            foreach (GameObject p in platforms)
            {
                if (Mathf.Abs(p.transform.position.x - player.transform.position.x) < Mathf.Abs(platforms[from].transform.position.x - player.transform.position.x))
                {
                    from = platforms.IndexOf(p);
                }
            }
        }
        // Standing at index 3: no argument gives 4, and "land 2" gives 5. Not standing with the
        // nearest platform at 2: no argument gives 2 itself. Negative arguments count backwards.
        int index = from + (arg == null ? (notStanding ? 0 : 1) : int.Parse(arg));
        if (index < 0 || index >= platforms.Count)
        {
            Out.WriteLine("no platform there");
            return;
        }
        GameObject target = platforms[index];
        StepManager step = target.GetComponent<StepManager>();
        // For a step, its NewPosition is used instead of its transform position. The player is set
        // 1 unit above that point.
        Vector3 top = step != null ? step.NewPosition : target.transform.position;
        player.transform.position = new Vector3(top.x, top.y + 1f, top.z);
        // Recorded before the collision is sent, so the next land counts from this platform.
        standing = target;
        // The collision goes to a child named Cupe when there is one, because the steps built in
        // Scenes keep their tagged parts under Cupe. A plain step or other platform gets the
        // collision itself.
        Transform cupe = FindDeep(target.transform, "Cupe");
        Collide(player, cupe != null ? cupe.gameObject : target);
    }

    static Transform FindDeep(Transform t, string name)
    {
        // Depth-first: each child is checked and then its whole subtree, before the next sibling.
        // The first match is returned.
        foreach (Transform child in t)
        {
            Transform found = child.name == name ? child : FindDeep(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    static void Fall()
    {
        GameObject player = Player();
        if (player != null)
        {
            Vector3 position = player.transform.position;
            // Only y changes, to -6; x and z stay. What follows is left to the game scripts during
            // the settle frames.
            position.y = -6f;
            player.transform.position = position;
        }
    }

    /// <summary>
    /// the player touches the nearest object of that name ahead of it
    /// </summary>
    static void Touch(string name)
    {
        GameObject player = Player();
        if (player == null)
        {
            return;
        }
        float x = player.transform.position.x;
        GameObject nearest = null;
        foreach (GameObject go in Engine.SceneObjects)
        {
            // Matches the name as given or its "(Clone)" form. Anything at most 1 unit behind the
            // player counts as ahead, and the one with the smallest x wins.
            if (go.activeInHierarchy && (go.name == name || go.name == name + "(Clone)") && go.transform.position.x >= x - 1f &&
                (nearest == null || go.transform.position.x < nearest.transform.position.x))
            {
                nearest = go;
            }
        }
        if (nearest == null)
        {
            Out.WriteLine("no " + name + " ahead");
            return;
        }
        // Only x moves to the target; height and depth stay as they were.
        Vector3 position = player.transform.position;
        position.x = nearest.transform.position.x;
        player.transform.position = position;
        Collide(player, nearest);
    }

    /// <summary>
    /// the screen: the scene, every active text, slider and toggle with its path, the sounds playing
    /// </summary>
    static void Show()
    {
        Out.WriteLine("scene: " + Engine.SceneName);
        List<string> sounds = new List<string>();
        List<string> views = new List<string>();
        foreach (GameObject go in Engine.SceneObjects)
        {
            // Skips inactive objects and everything under a root scaled to zero in x.
            if (!go.activeInHierarchy || go.transform.root.localScale.x == 0f)
            {
                continue;
            }
            // Views are the direct children of an object named Canvas.
            if (go.transform.parent != null && go.transform.parent.name == "Canvas")
            {
                views.Add(go.name);
            }
            Text text = go.GetComponent<Text>();
            if (text != null)
            {
                // Newlines are flattened so each text stays on one line. Colour is printed only
                // when it is not white: red by name, any other through Color's ToString.
                Out.WriteLine("  {0}: {1}{2}", PathOf(go), text.text.Replace("\n", " "), text.color == Color.white ? "" : " (" + (text.color == Color.red ? "red" : text.color.ToString()) + ")");
            }
            Slider slider = go.GetComponent<Slider>();
            if (slider != null)
            {
                Out.WriteLine("  {0}: {1:F2}", PathOf(go), slider.value);
            }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                Out.WriteLine("  {0}: {1}", PathOf(go), toggle.isOn ? "on" : "off");
            }
            AudioSource audio = go.GetComponent<AudioSource>();
            // Lists sources that are playing and not muted.
            if (audio != null && audio.isPlaying && !audio.mute)
            {
                sounds.Add(go.name);
            }
        }
        Out.WriteLine("  views: " + string.Join(", ", views));
        Out.WriteLine("  sounds: " + string.Join(", ", sounds));
        // The camera background is printed only when its alpha is above zero.
        if (Camera.main != null && Camera.main.backgroundColor.a > 0f)
        {
            Out.WriteLine("  background: " + Camera.main.backgroundColor);
        }
        if (PlayerManager.Instance != null)
        {
            Out.WriteLine("  player: {0} at {1}", PlayerManager.Instance.State, PlayerManager.Instance.transform.position);
        }
        if (Engine.SceneName == "Level_ColdSea")
        {
            // Snow is reported as on when LevelManager/SnowFX is found.
            Out.WriteLine("  snow: {0}, fog density: {1}", GameObject.Find("LevelManager/SnowFX") != null ? "on" : "off", RenderSettings.fogDensity);
        }
    }
}
