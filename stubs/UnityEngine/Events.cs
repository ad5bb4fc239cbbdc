// Stand-in for the Unity engine (not Unity's code): UnityEvents and scene management.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void Add(Delegate d) => m_Listeners.Add(d);

        protected void Remove(Delegate d)
        {
            // Only the last matching listener is removed here; Unity's RemoveListener removes
            // every runtime listener with the same target and method, so a call added twice goes
            // with one removal there but needs two here.
            int i = m_Listeners.FindLastIndex(x => x.Equals(d));
            if (i >= 0)
                m_Listeners.RemoveAt(i);
        }

        protected IEnumerable<T> Listeners<T>() where T : Delegate => m_Listeners.OfType<T>().ToList();

        public void RemoveAllListeners() => m_Listeners.Clear();

        /// <summary>
        /// Always 0 in this stub, which keeps no persistent listeners; Unity counts the listeners
        /// set up in the Inspector.
        /// </summary>
        public int GetPersistentEventCount() => 0;

        internal void CopyListenersFrom(UnityEventBase other, Func<Delegate, Delegate> map)
        {
            m_Listeners.Clear();
            m_Listeners.AddRange(other.m_Listeners.Select(map));
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (var l in Listeners<UnityAction>())
                l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var l in Listeners<UnityAction<T0>>())
                l(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var l in Listeners<UnityAction<T0, T1>>())
                l(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var l in Listeners<UnityAction<T0, T1, T2>>())
                l(arg0, arg1, arg2);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.Events;

    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        private readonly Engine.SceneData m_Data;

        internal Scene(Engine.SceneData data) { m_Data = data; }

        public string name => m_Data?.Name ?? "";
        public int handle => m_Data?.Handle ?? 0;
        public bool isLoaded => m_Data != null;
        public bool IsValid() => m_Data != null;
        public GameObject[] GetRootGameObjects() => Engine.Roots(m_Data).ToArray();

        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public override bool Equals(object other) => other is Scene s && s == this;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void RaiseSceneLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        internal static void ClearListeners() => sceneLoaded = null;

        public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);

        // the load takes effect at the end of the frame
        public static void LoadScene(string sceneName) => Engine.PendingScene = sceneName;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(sceneName);
            Engine.LoadOperations.Add(op);
            return op;
        }
    }
}
