// Stand-in for the Unity engine (UnityEngine, Addressables): plain objects with only the members that
// the plug-in, the dynamic skin manager and the example call. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        private bool destroyed;

        // Unity treats a destroyed object as false, like null.
        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // The copy keeps the original's name here, unlike Unity, which names it "name(Clone)".
            var copy = (T)original.Copy();
            if (copy is GameObject gameObject)
            {
                gameObject.transform.parent = parent;
            }
            return copy;
        }

        internal virtual Object Copy() => (Object)MemberwiseClone();

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once in this stub, unlike Unity, which destroys the
            // object only after the current frame's update.
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parent = null;
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform => (Transform)components[0];

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity runs a new component's Awake and OnEnable; this stub runs neither.
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        // Depth first, this object before its children; the stand-in has no inactive objects.
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            var found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform transform, List<T> found) where T : Component
        {
            foreach (Component component in transform.gameObject.components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            foreach (Transform child in transform)
            {
                Collect(child, found);
            }
        }

        // A copy holds copies of this object's components and of its children.
        internal override Object Copy()
        {
            var copy = (GameObject)base.Copy();
            copy.components = new List<Component>();
            foreach (Component component in components)
            {
                var componentCopy = (Component)component.Copy();
                componentCopy.gameObject = copy;
                copy.components.Add(componentCopy);
            }
            copy.transform.children = new List<Transform>();
            copy.transform.parentTransform = null;
            foreach (Transform child in transform)
            {
                ((GameObject)child.gameObject.Copy()).transform.parent = copy.transform;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
    }

    public class ScriptableObject : Object
    {
        // Unity calls a new instance's Awake, private or not.
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            var instance = new T();
            typeof(T).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(instance, null);
            return instance;
        }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// Unity's material getter hands back an instantiated copy of the material, named with "
        /// (Instance)"; this stub returns the assigned object itself.
        /// </summary>
        public Material material { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    public class Shader : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AnimationCurve
    {
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => $"({x}, {y}, {z})";
    }

    // The bundle is a text list of asset paths, one a line; each path gives one blank asset, named after
    // its file without the extension.
    public class AssetBundle : Object
    {
        private readonly List<string> paths = new List<string>();
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            using (var reader = new StreamReader(stream))
            {
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    if (line.Trim().Length > 0)
                    {
                        bundle.paths.Add(line.Trim());
                    }
                }
            }
            return bundle;
        }

        // A name is found written with either slash, or as a bare file name.
        public T LoadAsset<T>(string name) where T : Object, new()
        {
            string key = name.Replace('\\', '/');
            string path = paths.Find(p => p == key || p.EndsWith("/" + key));
            if (path == null)
            {
                return null;
            }
            if (!assets.TryGetValue(path, out Object asset))
            {
                asset = assets[path] = new T { name = Path.GetFileNameWithoutExtension(path) };
            }
            return asset as T;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        // What the host has registered, by address.
        public static readonly Dictionary<string, object> registered = new Dictionary<string, object>();

        /// <summary>
        /// Unity loads asynchronously and fails on an unknown key; here the lookup is immediate and
        /// an unknown key yields a null result.
        /// </summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            registered.TryGetValue((string)key, out object asset);
            return new AsyncOperationHandle<T>((T)asset);
        }
    }

    public struct AsyncOperationHandle<T>
    {
        private readonly T result;

        public AsyncOperationHandle(T result)
        {
            this.result = result;
        }

        public T WaitForCompletion() => result;
    }
}
