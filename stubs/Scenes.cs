// Stand-in for scene and asset loading: SceneManager (scenes made by builders that the player
// registers), AsyncOperation, and Resources, TextAsset and AssetBundle over registries of placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// No work runs in the background here. An operation stays at progress 0 until
    /// SceneManager.ProcessPending either holds it at 0.9, while activation is not allowed, or
    /// loads the scene at once and marks it done. Unity's operations advance progress over the
    /// frames they take.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> onCompleted;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                    value(this);
                else
                    onCompleted += value;
            }
            remove => onCompleted -= value;
        }

        internal void SetDone()
        {
            isDone = true;
            progress = 1f;
            onCompleted?.Invoke(this);
            onCompleted = null;
        }

    }

    public class TextAsset : Object
    {
        private readonly string content;

        /// <summary>Stand-in only: a text asset with a name.</summary>
        public TextAsset(string name, string text) => (this.name, content) = (name, text ?? "");

        public TextAsset(string text) : this("", text)
        {
        }

        public string text => content;
        public byte[] bytes => Encoding.UTF8.GetBytes(content);
        public override string ToString() => content;
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Stand-in only: makes an asset loadable at that path (no extension, "/" between folders).</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;
        internal static IEnumerable<Object> Registered() => assets.Values;
        public static Object Load(string path) => assets.TryGetValue(path, out Object a) ? a : null;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object a = Load(path);
            return a != null && systemTypeInstance.IsInstanceOfType(a) ? a : null;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string prefix = path.TrimEnd('/') + "/";
            return assets.Where(kv => (path.Length == 0 || kv.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) &&
                                      systemTypeInstance.IsInstanceOfType(kv.Value))
                .Select(kv => kv.Value).ToArray();
        }

        /// <summary>
        /// Nothing is unloaded, and the operation comes back already finished, while Unity frees
        /// unused assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
    }

    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>(StringComparer.OrdinalIgnoreCase);
        private readonly List<KeyValuePair<string, Object>> contents = new List<KeyValuePair<string, Object>>();
        private bool loaded;

        /// <summary>Stand-in only: an empty bundle; fill it with Add and Register it.</summary>
        public AssetBundle(string name) => this.name = name;

        /// <summary>Stand-in only: makes the bundle loadable by LoadFromFile with a path ending in that name.</summary>
        public static void Register(string bundleName, AssetBundle bundle) => bundles[bundleName] = bundle;
        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => bundles.Values.Where(b => b.loaded).ToArray();
        internal static IEnumerable<Object> RegisteredAssets() => bundles.Values.SelectMany(b => b.contents.Select(kv => kv.Value));

        /// <summary>Stand-in only: adds an asset under a name or path.</summary>
        public void Add(string assetName, Object asset) => contents.Add(new KeyValuePair<string, Object>(assetName, asset));

        public static AssetBundle LoadFromFile(string path)
        {
            if (!bundles.TryGetValue(Path.GetFileName(path ?? ""), out AssetBundle bundle))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            if (bundle.loaded)
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            bundle.loaded = true;
            return bundle;
        }

        private IEnumerable<Object> Matching(string assetName) =>
            contents.Where(kv => string.Equals(kv.Key, assetName, StringComparison.OrdinalIgnoreCase) ||
                                 string.Equals(Path.GetFileNameWithoutExtension(kv.Key), assetName, StringComparison.OrdinalIgnoreCase))
                .Select(kv => kv.Value);

        public bool Contains(string name) => Matching(name).Any();
        public Object LoadAsset(string name) => Matching(name).FirstOrDefault();
        public Object LoadAsset(string name, Type type) => Matching(name).FirstOrDefault(type.IsInstanceOfType);
        public T LoadAsset<T>(string name) where T : Object => Matching(name).OfType<T>().FirstOrDefault();
        public Object[] LoadAllAssets() => contents.Select(kv => kv.Value).ToArray();
        public T[] LoadAllAssets<T>() where T : Object => contents.Select(kv => kv.Value).OfType<T>().ToArray();
        public string[] GetAllAssetNames() => contents.Select(kv => kv.Key.ToLowerInvariant()).ToArray();

        // The registry keeps the assets, so unloading only lets LoadFromFile open the bundle again.
        public void Unload(bool unloadAllLoadedObjects) => loaded = false;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene : IEquatable<Scene>
    {
        internal string sceneName;
        internal int index;
        internal int loadId;
        public string name => sceneName;
        public int buildIndex => sceneName == null ? -1 : index;
        public bool isLoaded => sceneName != null && SceneManager.IsCurrent(this);
        public bool IsValid() => sceneName != null;
        public int rootCount => isLoaded ? Life.SceneRoots.Count(g => !g.dontDestroy) : 0;
        public GameObject[] GetRootGameObjects() => isLoaded ? Life.SceneRoots.Where(g => !g.dontDestroy).ToArray() : new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.loadId == b.loadId;
        public static bool operator !=(Scene a, Scene b) => a.loadId != b.loadId;
        public bool Equals(Scene other) => loadId == other.loadId;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => loadId;
    }

    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        private static Scene active;
        private static int loads;
        private static string pending;
        private static AsyncOperation pendingOp;
        private static bool loading;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static int sceneCount => active.IsValid() ? 1 : 0;

        /// <summary>Stand-in only: the builder that makes a scene's objects when it loads.</summary>
        public static void RegisterBuilder(string sceneName, Action build)
        {
            // Registering a name again moves it to the end, which shifts the buildIndex of each
            // scene registered after its old place. In Unity, build indices come from the fixed
            // build settings list.
            builders.RemoveAll(kv => kv.Key == sceneName);
            builders.Add(new KeyValuePair<string, Action>(sceneName, build));
        }

        public static Scene GetActiveScene() => active;
        internal static bool IsCurrent(Scene s) => s.loadId == active.loadId;

        public static void LoadScene(string sceneName)
        {
            if (!Known(sceneName))
                return;
            // Outside an engine step, and when no load is under way, the scene is replaced at
            // once. Unity's LoadScene takes effect on the next frame.
            if (Engine.InStep || loading)
            {
                pending = sceneName;
                pendingOp = null;
            }
            else
                Load(sceneName);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Additive)
                Debug.LogError("Additive scene loading is not supported by the stand-in.");
            // Additive requests fall through to a Single load that replaces the current scene,
            // which Unity would keep.
            LoadScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Known(sceneName))
                return null;
            pending = sceneName;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        private static bool Known(string sceneName)
        {
            if (builders.Exists(kv => kv.Key == sceneName))
                return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        internal static void ProcessPending()
        {
            if (pending == null)
                return;
            if (pendingOp != null && !pendingOp.allowSceneActivation)
            {
                pendingOp.progress = 0.9f;
                return;
            }
            string name = pending;
            AsyncOperation op = pendingOp;
            pending = null;
            pendingOp = null;
            Load(name);
            op?.SetDone();
        }

        private static void Load(string sceneName)
        {
            int index = builders.FindIndex(kv => kv.Key == sceneName);
            Action build = builders[index].Value;
            Scene old = active;
            foreach (GameObject root in Life.SceneRoots.ToArray())
            {
                if (!root.dontDestroy)
                    Life.DestroyNow(root, true);
            }
            if (old.IsValid())
                sceneUnloaded?.Invoke(old);
            active = new Scene { sceneName = sceneName, index = index, loadId = ++loads };
            Time.levelLoadD = Time.timeD;
            // Like a scene file: every object is made and wired first, then woken.
            loading = true;
            Life.Suspend++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Life.Suspend--;
                loading = false;
            }
            Life.RefreshAll();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void ResetState()
        {
            active = default(Scene);
            pending = null;
            pendingOp = null;
            loading = false;
        }
    }
}
