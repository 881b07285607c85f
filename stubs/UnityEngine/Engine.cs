// Stand-in for the rest of the UnityEngine types that the game calls, not Unity: vectors, colours,
// time, input, logging, PlayerPrefs (in memory), Resources (files under Assets/Resources beside the
// program), an orthographic camera, WWW (a real HTTP GET through the machine's proxy setting) and
// AndroidJavaClass/AndroidJavaObject (reflection on the stand-in class named like the Java class).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0, 0, 0);
        public static Color white => new Color(1, 1, 1);
        public static Color clear => new Color(0, 0, 0, 0);

        public static Color Lerp(Color from, Color to, float t) =>
            new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
    }

    public static class Time
    {
        public static float time => (float)Host.time;
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        internal static bool mouseUp, back;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// Only button 0 can report a release here, while Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

        /// <summary>
        /// Only Escape is tracked, so any other key gives false here, where Unity reads the key's
        /// real state.
        /// </summary>
        public static bool GetKey(KeyCode key) => key == KeyCode.Escape && back;
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, where Unity writes to its console and player log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// This is a plain field here and setting it changes nothing, while in Unity it sets the
        /// frame rate the player aims for.
        /// </summary>
        public static int targetFrameRate;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue) => strings.TryGetValue(key, out string value) ? value : defaultValue;

        public static void SetString(string key, string value) => strings[key] = value;

        public static void DeleteAll() => strings.Clear();
    }

    public class TextAsset : Object
    {
        public string text;

        public override string ToString() => text;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
    }

    public static class Resources
    {
        // .ogg files load as AudioClips, the rest as TextAssets, each named by its file name.
        public static Object[] LoadAll(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path);
            if (!Directory.Exists(folder))
                return new Object[0];
            return Directory.GetFiles(folder).OrderBy(file => file, StringComparer.Ordinal).Select(file =>
            {
                string name = Path.GetFileNameWithoutExtension(file);
                return Path.GetExtension(file) == ".ogg" ? new AudioClip { name = name } : (Object)new TextAsset { name = name, text = File.ReadAllText(file) };
            }).ToArray();
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    // Orthographic: orthographicSize is half the view's height in world units.
    public class Camera : Component
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// These are fixed, writable fields here; in Unity they are read-only and follow the screen
        /// or the target texture.
        /// </summary>
        public int pixelWidth = 400, pixelHeight = 600;

        /// <summary>
        /// The first active Camera counts whatever its tag, while Unity returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Host.FindActive<Camera>().FirstOrDefault();

        float Width => 2 * orthographicSize * pixelWidth / pixelHeight;

        /// <summary>
        /// Camera rotation is ignored here, as if the camera looked straight along +z; Unity's
        /// conversions use the camera's rotation and projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / pixelWidth - 0.5f) * Width, c.y + (p.y / pixelHeight - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / Width + 0.5f) * pixelWidth, ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * pixelHeight, p.z - c.z);
        }
    }

    public class WWW
    {
        public string text, error;
        volatile bool done;

        public bool isDone => done;

        // The request runs on its own thread, so a busy thread pool does not hold it up.
        public WWW(string url)
        {
            new Thread(() =>
            {
                try
                {
                    using var client = new HttpClient();
                    using HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Get, url));
                    text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                done = true;
            }) { IsBackground = true }.Start();
        }
    }

    public class AndroidJavaObject
    {
        internal readonly Type type;
        internal readonly object target;

        public AndroidJavaObject(string className, params object[] args)
        {
            type = FindClass(className);
            target = Activator.CreateInstance(type, args.Select(Unwrap).ToArray());
        }

        internal AndroidJavaObject(Type type, object target)
        {
            this.type = type;
            this.target = target;
        }

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);

        public T Call<T>(string methodName, params object[] args) => (T)Invoke(methodName, args);

        object Invoke(string methodName, object[] args) => type.GetMethod(methodName).Invoke(target, args.Select(Unwrap).ToArray());

        static object Unwrap(object arg) => arg is AndroidJavaObject o ? o.target : arg;

        internal static Type FindClass(string className) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(className)).First(type => type != null);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(FindClass(className), null)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            object value = type.GetField(fieldName).GetValue(null);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(value.GetType(), value) : (T)value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loads at the end of the frame, as Unity does.
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call) => listeners.Add(call);

            public void Invoke()
            {
                foreach (Action listener in listeners.ToArray())
                    listener();
            }
        }
    }
}
