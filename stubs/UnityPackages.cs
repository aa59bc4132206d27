// Stand-in for Unity's packages (UnityEngine.Networking, UnityEngine.AddressableAssets, UnityEngine.UI): a single-player host, stock assets by key, UI fields.
using System.Collections.Generic;
using Stubs;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>
        /// Always true in this stub; in Unity it is true only while a server runs.
        /// </summary>
        public static bool active => true;
    }

    public class NetworkWriter
    {
        internal readonly List<object> values = new List<object>();

        public void Write(int value) => values.Add(value);
        public void Write(bool value) => values.Add(value);
        public void Write(Vector3 value) => values.Add(value);
    }

    public class NetworkReader
    {
        readonly Queue<object> values;

        public NetworkReader(NetworkWriter writer)
        {
            values = new Queue<object>(writer.values);
        }

        public int ReadInt32() => (int)values.Dequeue();
        public bool ReadBoolean() => (bool)values.Dequeue();
        public Vector3 ReadVector3() => (Vector3)values.Dequeue();
    }
}

namespace UnityEngine.AddressableAssets
{
    public struct AsyncOperationHandle<T>
    {
        internal T result;

        public T WaitForCompletion() => result;
    }

    public static class Addressables
    {
        /// <summary>
        /// Loads at once into the handle; Unity's load is asynchronous.
        /// </summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object =>
            new AsyncOperationHandle<T> { result = StockAssets.Load(key as string) as T };
    }

    public class AssetReference
    {
        readonly string guid;

        public AssetReference(string guid)
        {
            this.guid = guid;
        }

        public object RuntimeKey => guid;
        public bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(guid);
    }

    public class AssetReferenceT<T> : AssetReference where T : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class RawImage : MonoBehaviour
    {
    }

    public class LayoutGroup : MonoBehaviour
    {
    }
}
