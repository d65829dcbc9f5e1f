// Stand-in for the Unity engine: a small in-memory scene with only the members that the plug-in, the example and
// the tests call. Asset bundles are zip archives here.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Every object made: the scene's game objects and components, and the assets, which outlive a scene.
        internal static readonly List<Object> all = new List<Object>();

        public Object()
        {
            all.Add(this);
        }

        public string name { get; set; }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Every object stays in the list until a scene load removes it, so this stub also returns
        /// assets such as clips and materials, unlike Unity, whose FindObjectsOfType leaves assets
        /// to Resources.FindObjectsOfTypeAll.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return all.OfType<T>().ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// A message that no component answers is silently ignored here, unlike Unity, whose
        /// SendMessage logs an error by default when it finds no receiver.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray())
            {
                Call(component, methodName);
            }
        }

        private static void Call(Component component, string methodName)
        {
            component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(component, null);
        }

        /// <summary>
        /// A name without '/' matches only root objects here, unlike Unity, which finds an active
        /// object of that name anywhere in the hierarchy.
        /// </summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            GameObject root = FindObjectsOfType<GameObject>().FirstOrDefault(go => go.transform.parent == null && go.name == parts[0]);
            return parts.Length == 1 ? root : root?.transform.Find(parts[1])?.gameObject;
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
            }
        }

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found?.children.FirstOrDefault(child => child.gameObject.name == part);
            }
            return found;
        }
    }

    public class AudioSource : Behaviour
    {
        private AudioClip audioClip;

        public AudioClip clip
        {
            get => audioClip;
            set
            {
                audioClip = value;
                isPlaying = false;
            }
        }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class AudioClip : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.all.OfType<T>().ToArray();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; set; }
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public class AssetBundle : Object
    {
        private readonly ZipArchive archive;
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private AssetBundle(ZipArchive archive)
        {
            this.archive = archive;
        }

        public static AssetBundle LoadFromStream(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            try
            {
                return new AssetBundle(new ZipArchive(copy));
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        // An asset is asked for by its full path, its file name, or its file name without extension.
        public T LoadAsset<T>(string name) where T : Object, new()
        {
            ZipArchiveEntry entry = archive.Entries.FirstOrDefault(e => e.FullName == name || e.Name == name || Path.GetFileNameWithoutExtension(e.Name) == name);
            if (entry == null)
            {
                return null;
            }
            if (!loaded.TryGetValue(entry.FullName, out Object asset))
            {
                asset = new T { name = Path.GetFileNameWithoutExtension(entry.Name) };
                loaded[entry.FullName] = asset;
            }
            return asset as T;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene activeScene;

        public static Scene GetActiveScene()
        {
            return activeScene;
        }

        // The new scene starts empty: the old scene's game objects and components go; assets stay.
        public static void LoadScene(string sceneName)
        {
            // The scene is replaced at once here, unlike Unity, where LoadScene finishes on the
            // next frame.
            Object.all.RemoveAll(o => o is GameObject || o is Component);
            activeScene = new Scene { name = sceneName };
        }
    }
}
