// Stand-in for the Unity engine, which can't run here: not Unity, only the members that src/, example/ and tests/ call,
// so that the game's scripts build and run on .NET. EngineLoop.RunFrame() plays the engine's player loop, a frame a call.
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Object
    {
        bool destroyed;

        public string name { get; set; }

        // As in Unity, an object converts to false when it is null or destroyed.
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                foreach (Component component in gameObject.components)
                {
                    component.destroyed = true;
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
        // Sends one of the engine's messages (Awake, OnEnable, Start), which scripts keep private.
        internal void Call(string message)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(this, null);
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
        }

        public bool activeInHierarchy
        {
            get { return active && this; }
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        // On an active object the engine calls Awake then OnEnable at once, and Start on the next frame.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.name = name;
            component.gameObject = this;
            components.Add(component);
            MonoBehaviour script = component as MonoBehaviour;
            if (script != null && activeInHierarchy)
            {
                script.Call("Awake");
                script.Call("OnEnable");
                EngineLoop.Post(1, () =>
                {
                    if (script && activeInHierarchy)
                    {
                        script.Call("Start");
                    }
                });
            }
            return component;
        }
    }

    // The player loop, cut down to what the scripts rely on: each call to RunFrame runs one frame, which delivers
    // what is due in it (a Start, an answer of the store), and says whether anything is still to come.
    public static class EngineLoop
    {
        static int frame;
        static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        internal static void Post(int frames, Action action)
        {
            pending.Add(new KeyValuePair<int, Action>(frame + frames, action));
        }

        public static bool RunFrame()
        {
            frame++;
            List<KeyValuePair<int, Action>> due = pending.FindAll(item => item.Key <= frame);
            pending.RemoveAll(item => item.Key <= frame);
            foreach (KeyValuePair<int, Action> item in due)
            {
                item.Value();
            }
            return pending.Count > 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    // Kept in memory for the run: there is no device storage here.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public static int GetInt(string key)
        {
            int value;
            ints.TryGetValue(key, out value);
            return value;
        }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, LinuxPlayer }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    // Both are read off the machine this runs on; a test may set them.
    public static class Application
    {
        public static RuntimePlatform platform { get; set; } =
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        public static NetworkReachability internetReachability { get; set; } =
            NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    }

    public class AudioClip : Object
    {
    }

    // There is no audio device here: a clip that is played is logged.
    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("AudioSource.PlayOneShot: " + clip.name);
        }
    }
}

// The scripts import this namespace and use nothing of it; a namespace exists in an assembly only through a type.
namespace UnityEngine.Events
{
    static class Namespace
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable()
        {
            current = this;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // There are no scenes here: a scene that is loaded is logged.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Debug.Log("SceneManager.LoadScene: " + sceneName);
        }
    }
}
