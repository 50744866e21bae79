// Stand-in for UnityEngine's services and engine components: Time, Input, Screen, Application, Debug, PlayerPrefs,
// RenderSettings, TextAsset, Camera, Rigidbody, Collision, renderers, ParticleSystem, audio, Animator, scenes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeValue, unscaledTimeValue, fixedUnscaledTimeValue, timeSinceLevelLoadValue;

        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get { return (float)timeValue; } }
        public static float unscaledTime { get { return (float)unscaledTimeValue; } }
        public static float fixedUnscaledTime { get { return (float)fixedUnscaledTimeValue; } }
        public static float timeSinceLevelLoad { get { return (float)timeSinceLevelLoadValue; } }

        /// <summary>
        /// one frame of game time; the real time it takes follows timeScale
        /// </summary>
        internal static void Advance(float frameTime)
        {
            // Here the host's frameTime is game time and timeScale 0 gives deltaTime 0, whereas in
            // Unity deltaTime is the real frame time multiplied by timeScale.
            deltaTime = timeScale > 0f ? frameTime : 0f;
            unscaledTimeValue += timeScale > 0f ? frameTime / timeScale : frameTime;
            timeValue += deltaTime;
            timeSinceLevelLoadValue += deltaTime;
        }

        internal static void AdvanceFixed(float step)
        {
            fixedUnscaledTimeValue += step / timeScale;
        }
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public static class Input
    {
        internal static List<KeyCode> pendingKeys = new List<KeyCode>();
        static List<KeyCode> downKeys = new List<KeyCode>();

        public static bool multiTouchEnabled = true;

        public static bool GetKeyDown(KeyCode key) { return downKeys.Contains(key); }

        internal static void BeginFrame()
        {
            downKeys.AddRange(pendingKeys);
            pendingKeys.Clear();
        }

        internal static void EndFrame() { downKeys.Clear(); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 in this stub; in Unity it is the real screen height and read-only.
        /// </summary>
        public static int height = 1080;
    }

    public enum SystemLanguage
    {
        Chinese,
        English,
        Japanese,
        ChineseSimplified,
        ChineseTraditional,
        Unknown
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>
        /// the machine's language, from its culture
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Taken from the current UI culture here, while Unity reports the device's
                // language; an empty culture counts as English and anything unmatched gives
                // Unknown.
                string culture = CultureInfo.CurrentUICulture.Name;
                if (culture == "zh-TW" || culture == "zh-HK" || culture == "zh-MO" || culture.StartsWith("zh-Hant"))
                {
                    return SystemLanguage.ChineseTraditional;
                }
                if (culture.StartsWith("zh"))
                {
                    return SystemLanguage.ChineseSimplified;
                }
                if (culture.StartsWith("ja"))
                {
                    return SystemLanguage.Japanese;
                }
                if (culture.StartsWith("en") || culture == string.Empty)
                {
                    return SystemLanguage.English;
                }
                return SystemLanguage.Unknown;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log.WriteLine(message); }
    }

    /// <summary>
    /// kept in a file: PLAYERPREFS_FILE, or PlayerPrefs.txt beside the program
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedPath;

        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedPath != FilePath)
                {
                    loadedPath = FilePath;
                    values = new Dictionary<string, string>();
                    if (File.Exists(loadedPath))
                    {
                        foreach (string line in File.ReadAllLines(loadedPath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                values[line.Substring(0, tab)] = line.Substring(tab + 1);
                            }
                        }
                    }
                }
                return values;
            }
        }

        /// <summary>
        /// Every Set rewrites the whole file at once, unlike Unity, which writes to disk on Save or
        /// at quit.
        /// </summary>
        static void Set(string key, string value)
        {
            Values[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in values)
            {
                lines.Add(pair.Key + "\t" + pair.Value);
            }
            File.WriteAllLines(loadedPath, lines);
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        /// <summary>
        /// Newlines become spaces in this stub, whereas Unity stores the string unchanged.
        /// </summary>
        public static void SetString(string key, string value) { Set(key, value.Replace("\n", " ")); }

        public static int GetInt(string key)
        {
            string s;
            int value;
            return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public static string GetString(string key)
        {
            string s;
            return Values.TryGetValue(key, out s) ? s : string.Empty;
        }
    }

    public static class RenderSettings
    {
        public static float fogDensity = 0.01f;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;

        /// <summary>
        /// the first active camera tagged MainCamera
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    /// <summary>
    /// a body the host moves: no simulation here, the host delivers the collisions
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;

        public void AddForce(Vector3 force)
        {
            velocity = velocity + force * (Engine.FixedTime / mass);
        }

        public void Sleep() { velocity = Vector3.zero; }

        public void WakeUp() { }
    }

    public class Collision
    {
        public Collision(GameObject other) { gameObject = other; }

        public GameObject gameObject { get; private set; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class Material
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class MeshRenderer : Renderer
    {
        public Material material = new Material();
    }

    public class ParticleSystem : Component
    {
        float rate = 10f;

        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct EmissionModule
        {
            ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime
            {
                get { return new MinMaxCurve(system.rate); }
                set { system.rate = value.constant; }
            }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    /// <summary>
    /// plays for its clip's length, or until stopped when it loops
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        bool playing;
        double startTime;

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTimeValue;
        }

        public void Stop() { playing = false; }

        public bool isPlaying
        {
            // A null clip counts as playing here once Play is called; in Unity a source without a
            // clip does not play.
            get { return playing && (loop || clip == null || Time.unscaledTimeValue - startTime < clip.length); }
        }
    }

    public struct AnimatorStateInfo
    {
        public string name;
    }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// SetTrigger enters the state of that name; a state the host gave a duration ends after it, calling
    /// OnStateExit of its behaviours
    /// </summary>
    public class Animator : Behaviour
    {
        class State
        {
            public float duration;
            public StateMachineBehaviour[] behaviours;
        }

        Dictionary<string, State> states = new Dictionary<string, State>();
        string current;
        float elapsed;

        public float speed = 1f;

        public void AddState(string name, float duration, params StateMachineBehaviour[] behaviours)
        {
            states[name] = new State { duration = duration, behaviours = behaviours };
        }

        /// <summary>
        /// SetTrigger jumps straight to the state with the trigger's name, whereas in Unity a
        /// trigger is a parameter that only fires transitions set up in the controller.
        /// </summary>
        public void SetTrigger(string name)
        {
            current = name;
            elapsed = 0f;
        }

        internal void Tick(float deltaTime)
        {
            State state;
            if (current == null || !states.TryGetValue(current, out state) || state.duration <= 0f)
            {
                return;
            }
            elapsed += deltaTime * speed;
            if (elapsed >= state.duration)
            {
                AnimatorStateInfo info = new AnimatorStateInfo { name = current };
                current = null;
                foreach (StateMachineBehaviour b in state.behaviours)
                {
                    try
                    {
                        b.OnStateExit(this, info, 0);
                    }
                    catch (Exception e)
                    {
                        Engine.Report(e);
                    }
                }
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// loads at the end of the frame: every root not kept is destroyed, the host lays out the named scene
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.pendingScene = sceneName;
            Engine.pendingOperation = new AsyncOperation();
            return Engine.pendingOperation;
        }
    }
}
