// Stand-in for the Unity engine's UnityEngine namespace: only the members that the scripts call,
// plus what the example needs to play the engine (pressing keys, placing the pointer, laying out
// rects). It holds state and does the maths; nothing is rendered or played on a device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) : this(r, g, b, 1) { }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black { get { return new Color(0, 0, 0, 1); } }

        // A channel is kept to 0..1 and rounded to the nearest of 256 steps.
        static byte tobyte(float v)
        {
            return (byte)Math.Round(Math.Clamp(v, 0, 1) * 255);
        }

        public static implicit operator Color32(Color c)
        {
            Color32 c32 = default(Color32);
            c32.r = tobyte(c.r);
            c32.g = tobyte(c.g);
            c32.b = tobyte(c.b);
            c32.a = tobyte(c.a);
            return c32;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;
    }

    public static class Mathf
    {
        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class GameObject
    {
        public Transform transform = new Transform();
        List<Component> components = new List<Component>();

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return null;
        }
    }

    public class Component
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        // The engine steps a coroutine frame by frame; here it runs to its end at once.
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext()) { }
        }

        // Calls the method of that name, private ones too, as the engine calls Start or Update.
        public void SendMessage(string methodName)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
            m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public class Transform
    {
        public Vector3 position;
        public Vector3 localPosition;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        // The rect is in local coordinates, so its origin sits the pivot's share of the size below
        // and left of the pivot.
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    public static class RectTransformUtility
    {
        // On an overlay canvas screen and world coordinates agree, so the local point is the
        // screen point less the rect's position, relative to its pivot.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = new Vector2(screenPoint.x - rect.position.x, screenPoint.y - rect.position.y);
            return true;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main;
    }

    public class Canvas : Behaviour { }

    public class Light : Behaviour
    {
        public float intensity;
    }

    public class Texture2D
    {
        public int width;
        public int height;
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // Coordinates outside the texture wrap round, as the engine's default wrap mode does.
        int index(int x, int y)
        {
            x = ((x % width) + width) % width;
            y = ((y % height) + height) % height;
            return x + y * width;
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[index(x, y)] = color;
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[index(x, y)];
        }

        // The engine uploads the pixels to the graphics card here; nothing is drawn in this one.
        public void Apply() { }
    }

    public class Sprite
    {
        public Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            return s;
        }
    }

    public enum KeyCode
    {
        S,
        Space
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static HashSet<KeyCode> up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        // The example presses and releases keys for the user; down and up last one step.
        public static void press(KeyCode key)
        {
            held.Add(key);
            down.Add(key);
        }

        public static void release(KeyCode key)
        {
            held.Remove(key);
            up.Add(key);
        }

        public static void endstep()
        {
            down.Clear();
            up.Clear();
        }
    }

    public enum AudioType
    {
        MPEG,
        WAV
    }

    public class AudioClip
    {
        public int samples;
        public int channels;
        public int frequency;
        float[] data;

        public float length { get { return (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip();
            c.samples = lengthSamples;
            c.channels = channels;
            c.frequency = frequency;
            c.data = new float[lengthSamples * channels];
            return c;
        }

        // Offsets count samples per channel; the data is interleaved.
        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(this.data, offsetSamples * channels, data, 0, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }
    }

    // No sound device here: time is the play head, which the example's player loop advances.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float time;
        public bool isPlaying;

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }

        public void Stop()
        {
            isPlaying = false;
            time = 0;
        }
    }
}
