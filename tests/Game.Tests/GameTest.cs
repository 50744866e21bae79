using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test plays the game through the example, as a user would: a fresh start (the statics of the scripts,
/// the stand-ins and the host as a new process has them), its own PlayerPrefs file, and no exception thrown.
/// </summary>
public abstract class GameTest : IDisposable
{
    static List<KeyValuePair<FieldInfo, object>> initialStatics;

    readonly StringWriter screen = new StringWriter();
    protected readonly string PrefsFile = Path.GetTempFileName();

    protected GameTest()
    {
        // Set before the first Restart, so every start of this test reads and writes its own temp
        // file.
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
        Restart();
    }

    /// <summary>
    /// a new start of the program on the same PlayerPrefs file; returns what it printed
    /// </summary>
    protected string Restart()
    {
        // Statics are restored before seeding, so each start draws the same random numbers.
        ResetStatics();
        UnityEngine.Random.InitState(7);
        // The writer keeps all output; the mark limits the result to this start.
        int mark = screen.GetStringBuilder().Length;
        Host.Start(screen);
        return screen.ToString().Substring(mark);
    }

    /// <summary>
    /// runs the commands; returns what they printed
    /// </summary>
    protected string Do(params string[] commands)
    {
        int mark = screen.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            Host.Execute(command);
        }
        return screen.ToString().Substring(mark);
    }

    /// <summary>
    /// the screen's line for that path ("Canvas/ViewMainMenu/TextTitle"), without the path
    /// </summary>
    protected string Line(string path)
    {
        // Runs "show" on every call, so the value is the current one; null when no line has the
        // path.
        foreach (string line in Do("show").Split('\n'))
        {
            // The ": " suffix keeps a path from matching a longer path it prefixes.
            if (line.Trim().StartsWith(path + ": "))
            {
                return line.Trim().Substring(path.Length + 2);
            }
        }
        return null;
    }

    protected static bool Active(string path)
    {
        return GameObject.Find(path) != null;
    }

    protected static PlayerState Player
    {
        get { return PlayerManager.Instance.State; }
    }

    /// <summary>
    /// from the main menu into a level, standing on its start
    /// </summary>
    protected void OpenLevel(string level)
    {
        if (level == "Level_ColdSea")
        {
            Do("click Canvas/ViewMainMenu/ButtonRight", "wait 1");
        }
        Do("click Canvas/ViewMainMenu/ButtonGo", "wait 2", "land");
        Assert.Equal(level, Engine.SceneName);
    }

    /// <summary>
    /// jumps to the next milestone and takes its crown
    /// </summary>
    protected void ReachCheckpoint()
    {
        Do("press 1", "land 2", "touch Crown");
    }

    public void Dispose()
    {
        File.Delete(PrefsFile);
        // The file is deleted first, so it is removed even when this assertion throws.
        Assert.Empty(Engine.Exceptions);
    }

    static IEnumerable<FieldInfo> Statics()
    {
        foreach (Assembly assembly in new[] { typeof(Engine).Assembly, typeof(GameManager).Assembly, typeof(Host).Assembly })
        {
            foreach (Type type in assembly.GetTypes())
            {
                // Statics of open generic types cannot be read without type arguments.
                if (type.ContainsGenericParameters)
                {
                    continue;
                }
                // Runs static initialisers first, so the snapshot holds their values rather than
                // defaults.
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Constants and readonly statics are skipped because they cannot be written
                    // back.
                    if (!f.IsLiteral && !f.IsInitOnly)
                    {
                        yield return f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Arrays are copied and collections replaced by a new empty one of the same type, so a test's
    /// changes never reach the snapshot. A collection filled at type initialisation comes back
    /// empty. Other objects are shared as they are.
    /// </summary>
    static object Fresh(object value)
    {
        if (value is Array)
        {
            return ((Array)value).Clone();
        }
        if (value is ICollection)
        {
            return Activator.CreateInstance(value.GetType());
        }
        return value;
    }

    static void ResetStatics()
    {
        // Taken once, before the first Host.Start in the process.
        if (initialStatics == null)
        {
            initialStatics = new List<KeyValuePair<FieldInfo, object>>();
            foreach (FieldInfo f in Statics())
            {
                initialStatics.Add(new KeyValuePair<FieldInfo, object>(f, Fresh(f.GetValue(null))));
            }
        }
        foreach (KeyValuePair<FieldInfo, object> pair in initialStatics)
        {
            // Copied again, so the snapshot stays untouched for later tests.
            pair.Key.SetValue(null, Fresh(pair.Value));
        }
    }
}
