// Stand-in for the Unity engine's UnityEngine API: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform,
// coroutines (no renderer; the host drives frames through EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum Space { World = 0, Self = 1 }

    public class Object
    {
        private static int sNextId = 1;
        internal string mName = "";
        internal bool mDestroyed;
        internal int mInstanceId = sNextId++;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return mName; }
        internal virtual void SetName(string pName) { mName = pName; }

        internal static bool Alive(Object pObj) { return !ReferenceEquals(pObj, null) && !pObj.mDestroyed; }

        /// Destroyed objects compare equal to null, as in Unity.
        public static bool operator ==(Object pA, Object pB)
        {
            bool tA = Alive(pA), tB = Alive(pB);
            if (!tA || !tB) return tA == tB;
            return ReferenceEquals(pA, pB);
        }
        public static bool operator !=(Object pA, Object pB) { return !(pA == pB); }
        public static implicit operator bool(Object pObj) { return Alive(pObj); }
        public override bool Equals(object pOther) { return pOther is Object ? this == (Object)pOther : pOther == null && !Alive(this); }
        public override int GetHashCode() { return mInstanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object pObj) { Destroy(pObj, 0f); }
        /// Carried out at the end of the frame (or once Time.time reaches the delay).
        public static void Destroy(Object pObj, float pDelay)
        {
            if (Alive(pObj)) EngineHost.sPendingDestroy.Add(new KeyValuePair<Object, float>(pObj, Time.time + pDelay));
        }
        public static void DestroyImmediate(Object pObj) { EngineHost.DestroyNow(pObj); }

        public static void DontDestroyOnLoad(Object pTarget)
        {
            GameObject tGo = pTarget as GameObject ?? (pTarget is Component ? ((Component)pTarget).gameObject : null);
            if (tGo != null) tGo.transform.root.gameObject.mKeepOnLoad = true;
        }

        public static Object Instantiate(Object pOriginal) { return EngineHost.Clone(pOriginal, null, false, null, null); }
        public static Object Instantiate(Object pOriginal, Vector3 pPosition, Quaternion pRotation)
        {
            return EngineHost.Clone(pOriginal, null, false, pPosition, pRotation);
        }
        public static Object Instantiate(Object pOriginal, Transform pParent) { return EngineHost.Clone(pOriginal, pParent, false, null, null); }
        public static T Instantiate<T>(T pOriginal) where T : Object { return (T)Instantiate((Object)pOriginal); }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
        internal virtual void AfterCopy() { }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type pType) { Object[] tAll = FindObjectsOfType(pType); return tAll.Length > 0 ? tAll[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), pO => (T)pO); }
        /// Active scene objects only (not assets), as Unity.
        public static Object[] FindObjectsOfType(Type pType)
        {
            List<Object> tList = new List<Object>();
            foreach (GameObject tGo in EngineHost.SceneObjects())
            {
                if (!tGo.activeInHierarchy) continue;
                if (pType.IsInstanceOfType(tGo)) tList.Add(tGo);
                foreach (Component tC in tGo.mComponents)
                {
                    if (!tC.mDestroyed && pType.IsInstanceOfType(tC)) tList.Add(tC);
                }
            }
            return tList.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal Transform mTransform;
        internal bool mActiveSelf = true;
        internal bool mAssetRoot;
        internal bool mKeepOnLoad;
        private string mTag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string pName)
        {
            mName = pName;
            mTransform = (Transform)AttachNew(typeof(Transform));
            EngineHost.sObjects.Add(this);
        }
        public GameObject(string pName, params Type[] pComponents) : this(pName)
        {
            foreach (Type tType in pComponents) AddComponent(tType);
        }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get { return mTag; } set { mTag = value ?? "Untagged"; } }
        public int layer { get; set; }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return mActiveSelf && !mDestroyed && (mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy); }
        }
        public bool CompareTag(string pTag) { return mTag == pTag; }

        internal bool IsAsset
        {
            get { Transform tT = mTransform; while (tT.mParent != null) tT = tT.mParent; return tT.mGameObject.mAssetRoot; }
        }
        /// In the scene, active in hierarchy, not destroyed: its behaviours get lifecycle calls.
        internal bool IsLive { get { return activeInHierarchy && !IsAsset; } }

        public void SetActive(bool pValue)
        {
            if (mActiveSelf == pValue) return;
            mActiveSelf = pValue;
            EngineHost.Refresh(this);
        }

        internal Component AttachNew(Type pType)
        {
            Component.sConstructing = this;
            Component tC;
            try { tC = (Component)Activator.CreateInstance(pType, true); }
            finally { Component.sConstructing = null; }
            tC.mGameObject = this;
            mComponents.Add(tC);
            if (!(tC is Transform)) EngineHost.sComponents.Add(tC);
            return tC;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// Adds the RequireComponent types first; Awake/OnEnable now if the object is live.
        public Component AddComponent(Type pType)
        {
            foreach (RequireComponent tReq in pType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type tT in new[] { tReq.m_Type0, tReq.m_Type1, tReq.m_Type2 })
                {
                    if (tT != null && GetComponent(tT) == null) AddComponent(tT);
                }
            }
            Component tC = AttachNew(pType);
            tC.UpdateLiveState();
            return tC;
        }

        public T GetComponent<T>()
        {
            foreach (Component tC in mComponents) if (tC is T) return (T)(object)tC;
            return default(T);
        }
        public Component GetComponent(Type pType)
        {
            foreach (Component tC in mComponents) if (pType.IsInstanceOfType(tC)) return tC;
            return null;
        }
        public Component GetComponent(string pType)
        {
            foreach (Component tC in mComponents) if (tC.GetType().Name == pType || tC.GetType().FullName == pType) return tC;
            return null;
        }
        public T[] GetComponents<T>() { List<T> tList = new List<T>(); GetComponents(tList); return tList.ToArray(); }
        public void GetComponents<T>(List<T> pResults)
        {
            pResults.Clear();
            foreach (Component tC in mComponents) if (tC is T) pResults.Add((T)(object)tC);
        }
        public Component[] GetComponents(Type pType) { return mComponents.FindAll(pC => pType.IsInstanceOfType(pC)).ToArray(); }

        internal void Collect<T>(List<T> pList, bool pIncludeInactive, bool pFirstOnly)
        {
            if (!pIncludeInactive && !activeInHierarchy) return;
            foreach (Component tC in mComponents)
            {
                if (tC is T) { pList.Add((T)(object)tC); if (pFirstOnly) return; }
            }
            foreach (Transform tChild in mTransform.mChildren)
            {
                tChild.mGameObject.Collect(pList, pIncludeInactive, pFirstOnly);
                if (pFirstOnly && pList.Count > 0) return;
            }
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool pIncludeInactive)
        {
            List<T> tList = new List<T>();
            Collect(tList, pIncludeInactive, true);
            return tList.Count > 0 ? tList[0] : default(T);
        }
        public Component GetComponentInChildren(Type pType) { return GetComponentsInChildren(pType, false).Length > 0 ? GetComponentsInChildren(pType, false)[0] : null; }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool pIncludeInactive)
        {
            List<T> tList = new List<T>();
            Collect(tList, pIncludeInactive, false);
            return tList.ToArray();
        }
        public void GetComponentsInChildren<T>(bool pIncludeInactive, List<T> pResults) { pResults.Clear(); Collect(pResults, pIncludeInactive, false); }
        public Component[] GetComponentsInChildren(Type pType) { return GetComponentsInChildren(pType, false); }
        public Component[] GetComponentsInChildren(Type pType, bool pIncludeInactive)
        {
            List<Component> tList = new List<Component>();
            Collect(tList, pIncludeInactive, false);
            return tList.FindAll(pC => pType.IsInstanceOfType(pC)).ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (Transform tT = mTransform; tT != null; tT = tT.mParent)
            {
                if (!tT.mGameObject.activeInHierarchy) continue;
                T tC = tT.mGameObject.GetComponent<T>();
                if (tC != null) return tC;
            }
            return default(T);
        }
        public Component GetComponentInParent(Type pType)
        {
            for (Transform tT = mTransform; tT != null; tT = tT.mParent)
            {
                Component tC = tT.mGameObject.GetComponent(pType);
                if (tC != null && tT.mGameObject.activeInHierarchy) return tC;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool pIncludeInactive)
        {
            List<T> tList = new List<T>();
            for (Transform tT = mTransform; tT != null; tT = tT.mParent)
            {
                if (pIncludeInactive || tT.mGameObject.activeInHierarchy) tList.AddRange(tT.mGameObject.GetComponents<T>());
            }
            return tList.ToArray();
        }

        public void SendMessage(string pMethod) { EngineHost.Send(this, pMethod, null, false, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string pMethod, object pValue) { EngineHost.Send(this, pMethod, pValue, true, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string pMethod, object pValue, SendMessageOptions pOptions) { EngineHost.Send(this, pMethod, pValue, true, pOptions); }
        public void SendMessage(string pMethod, SendMessageOptions pOptions) { EngineHost.Send(this, pMethod, null, false, pOptions); }
        public void SendMessageUpwards(string pMethod) { SendMessageUpwards(pMethod, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string pMethod, object pValue, SendMessageOptions pOptions = SendMessageOptions.RequireReceiver)
        {
            bool tAny = false;
            for (Transform tT = mTransform; tT != null; tT = tT.mParent)
            {
                tAny |= EngineHost.Send(tT.mGameObject, pMethod, pValue, pValue != null, SendMessageOptions.DontRequireReceiver);
            }
            if (!tAny && pOptions == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + pMethod + " has no receiver!");
        }
        public void BroadcastMessage(string pMethod) { BroadcastMessage(pMethod, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string pMethod, object pValue, SendMessageOptions pOptions = SendMessageOptions.RequireReceiver)
        {
            List<Transform> tList = new List<Transform>();
            Collect(tList, false, false);
            bool tAny = false;
            foreach (Transform tT in tList)
            {
                tAny |= EngineHost.Send(tT.mGameObject, pMethod, pValue, pValue != null, SendMessageOptions.DontRequireReceiver);
            }
            if (!tAny && pOptions == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + pMethod + " has no receiver!");
        }

        /// Active scene objects only; "a/b" is a path from a root (a leading '/' forces a root).
        public static GameObject Find(string pName)
        {
            if (string.IsNullOrEmpty(pName)) return null;
            bool tRooted = pName[0] == '/';
            string tPath = tRooted ? pName.Substring(1) : pName;
            int tSlash = tPath.IndexOf('/');
            foreach (GameObject tGo in EngineHost.SceneObjects())
            {
                if (!tGo.activeInHierarchy) continue;
                if (tSlash < 0)
                {
                    if (tGo.mName == tPath && (!tRooted || tGo.mTransform.mParent == null)) return tGo;
                }
                else if (tGo.mName == tPath.Substring(0, tSlash) && (!tRooted || tGo.mTransform.mParent == null))
                {
                    Transform tT = tGo.mTransform.Find(tPath.Substring(tSlash + 1));
                    if (tT != null && tT.gameObject.activeInHierarchy) return tT.gameObject;
                }
            }
            return null;
        }
        public static GameObject FindWithTag(string pTag) { return FindGameObjectWithTag(pTag); }
        public static GameObject FindGameObjectWithTag(string pTag)
        {
            foreach (GameObject tGo in EngineHost.SceneObjects()) if (tGo.mTag == pTag && tGo.activeInHierarchy) return tGo;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string pTag)
        {
            List<GameObject> tList = new List<GameObject>();
            foreach (GameObject tGo in EngineHost.SceneObjects()) if (tGo.mTag == pTag && tGo.activeInHierarchy) tList.Add(tGo);
            return tList.ToArray();
        }
    }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject sConstructing;
        internal GameObject mGameObject;
        internal bool mAwoken, mOnEnabled, mStarted;

        public Component() { mGameObject = sConstructing; }

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject == null ? null : mGameObject.mTransform; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
        internal override string GetName() { return mGameObject == null ? mName : mGameObject.mName; }
        internal override void SetName(string pName) { if (mGameObject == null) mName = pName; else mGameObject.mName = pName; }
        public bool CompareTag(string pTag) { return mGameObject.CompareTag(pTag); }

        internal virtual bool LifecycleEnabled { get { return true; } }

        /// Awake (first time live), OnEnable/OnDisable on transitions; coroutines stop when the object goes inactive.
        internal void UpdateLiveState()
        {
            if (mDestroyed || mGameObject == null) return;
            if (mGameObject.IsLive && !mAwoken)
            {
                mAwoken = true;
                EngineAwake();
                if (mDestroyed) return;
            }
            bool tLive = mGameObject.IsLive;
            bool tOn = tLive && LifecycleEnabled && mAwoken;
            if (tOn && !mOnEnabled) { mOnEnabled = true; EngineEnable(); }
            else if (!tOn && mOnEnabled) { mOnEnabled = false; EngineDisable(); }
            if (!tLive) EngineInactive();
        }
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineInactive() { }
        internal virtual void EngineStart() { }
        internal virtual void EngineDestroy() { }
        /// Phase 0 Update, 1 animation step, 2 LateUpdate, 3 OnGUI.
        internal virtual void EngineFrame(int pPhase) { }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(Type pType) { return mGameObject.GetComponent(pType); }
        public Component GetComponent(string pType) { return mGameObject.GetComponent(pType); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> pResults) { mGameObject.GetComponents(pResults); }
        public Component[] GetComponents(Type pType) { return mGameObject.GetComponents(pType); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool pIncludeInactive) { return mGameObject.GetComponentInChildren<T>(pIncludeInactive); }
        public Component GetComponentInChildren(Type pType) { return mGameObject.GetComponentInChildren(pType); }
        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool pIncludeInactive) { return mGameObject.GetComponentsInChildren<T>(pIncludeInactive); }
        public void GetComponentsInChildren<T>(bool pIncludeInactive, List<T> pResults) { mGameObject.GetComponentsInChildren(pIncludeInactive, pResults); }
        public Component[] GetComponentsInChildren(Type pType) { return mGameObject.GetComponentsInChildren(pType); }
        public Component[] GetComponentsInChildren(Type pType, bool pIncludeInactive) { return mGameObject.GetComponentsInChildren(pType, pIncludeInactive); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type pType) { return mGameObject.GetComponentInParent(pType); }
        public T[] GetComponentsInParent<T>() { return mGameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool pIncludeInactive) { return mGameObject.GetComponentsInParent<T>(pIncludeInactive); }

        public void SendMessage(string pMethod) { mGameObject.SendMessage(pMethod); }
        public void SendMessage(string pMethod, object pValue) { mGameObject.SendMessage(pMethod, pValue); }
        public void SendMessage(string pMethod, object pValue, SendMessageOptions pOptions) { mGameObject.SendMessage(pMethod, pValue, pOptions); }
        public void SendMessage(string pMethod, SendMessageOptions pOptions) { mGameObject.SendMessage(pMethod, pOptions); }
        public void SendMessageUpwards(string pMethod) { mGameObject.SendMessageUpwards(pMethod); }
        public void SendMessageUpwards(string pMethod, object pValue, SendMessageOptions pOptions = SendMessageOptions.RequireReceiver)
        {
            mGameObject.SendMessageUpwards(pMethod, pValue, pOptions);
        }
        public void BroadcastMessage(string pMethod) { mGameObject.BroadcastMessage(pMethod); }
        public void BroadcastMessage(string pMethod, object pValue, SendMessageOptions pOptions = SendMessageOptions.RequireReceiver)
        {
            mGameObject.BroadcastMessage(pMethod, pValue, pOptions);
        }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set { if (mEnabled == value) return; mEnabled = value; UpdateLiveState(); }
        }
        public bool isActiveAndEnabled { get { return mEnabled && mGameObject != null && mGameObject.activeInHierarchy; } }
        internal override bool LifecycleEnabled { get { return mEnabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal sealed class Life
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, OnGUI, OnDestroy, OnApplicationPause, OnLevelWasLoaded;
        }
        private static readonly Dictionary<Type, Life> sLives = new Dictionary<Type, Life>();
        internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();
        private Life mLife;

        public bool useGUILayout { get; set; }

        internal Life Methods
        {
            get
            {
                if (mLife != null) return mLife;
                Type tType = GetType();
                if (!sLives.TryGetValue(tType, out mLife))
                {
                    mLife = new Life();
                    foreach (FieldInfo tF in typeof(Life).GetFields())
                    {
                        tF.SetValue(mLife, EngineHost.FindMethod(tType, tF.Name, tF.Name == "OnApplicationPause" || tF.Name == "OnLevelWasLoaded" ? 1 : 0));
                    }
                    sLives[tType] = mLife;
                }
                return mLife;
            }
        }

        internal object Call(MethodInfo pMethod, params object[] pArgs)
        {
            return pMethod == null ? null : EngineHost.Invoke(this, pMethod, pArgs);
        }

        internal override void EngineAwake() { Call(Methods.Awake); }
        internal override void EngineEnable() { Call(Methods.OnEnable); }
        internal override void EngineDisable() { Call(Methods.OnDisable); }
        internal override void EngineInactive() { StopAllCoroutines(); }
        internal override void EngineDestroy() { Call(Methods.OnDestroy); }
        /// Start may be a coroutine.
        internal override void EngineStart()
        {
            IEnumerator tRoutine = Call(Methods.Start) as IEnumerator;
            if (tRoutine != null) StartCoroutine(tRoutine);
        }
        internal override void EngineFrame(int pPhase)
        {
            Life tLife = Methods;
            if (pPhase == 0) Call(tLife.Update);
            else if (pPhase == 2) Call(tLife.LateUpdate);
            else if (pPhase == 3) Call(tLife.OnGUI);
        }

        public static void print(object pMessage) { Debug.Log(pMessage); }

        /// Runs the first step now; coroutines stop when the GameObject is deactivated or destroyed.
        public Coroutine StartCoroutine(IEnumerator pRoutine)
        {
            if (pRoutine == null) throw new NullReferenceException("routine is null");
            if (mGameObject == null || !mGameObject.activeInHierarchy || mDestroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine tC = new Coroutine(this, pRoutine);
            mCoroutines.Add(tC);
            EngineHost.sCoroutines.Add(tC);
            tC.Step();
            return tC;
        }
        public Coroutine StartCoroutine(string pMethod) { return StartCoroutine(pMethod, null); }
        public Coroutine StartCoroutine(string pMethod, object pValue)
        {
            MethodInfo tM = EngineHost.FindMethod(GetType(), pMethod, pValue == null ? -1 : 1);
            IEnumerator tRoutine = tM == null ? null : tM.Invoke(this, tM.GetParameters().Length == 0 ? null : new[] { pValue }) as IEnumerator;
            if (tRoutine == null) { Debug.LogError("Coroutine '" + pMethod + "' couldn't be started!"); return null; }
            Coroutine tC = StartCoroutine(tRoutine);
            if (tC != null) tC.mMethodName = pMethod;
            return tC;
        }
        public void StopCoroutine(Coroutine pRoutine) { if (pRoutine != null) pRoutine.Stop(); }
        public void StopCoroutine(IEnumerator pRoutine)
        {
            foreach (Coroutine tC in mCoroutines.ToArray()) if (tC.mRoot == pRoutine) tC.Stop();
        }
        public void StopCoroutine(string pMethod)
        {
            foreach (Coroutine tC in mCoroutines.ToArray()) if (tC.mMethodName == pMethod) tC.Stop();
        }
        public void StopAllCoroutines() { foreach (Coroutine tC in mCoroutines.ToArray()) tC.Stop(); }

        public void Invoke(string pMethod, float pTime) { InvokeRepeating(pMethod, pTime, -1f); }
        public void InvokeRepeating(string pMethod, float pTime, float pRepeatRate)
        {
            EngineHost.sInvokes.Add(new EngineHost.Invocation { Owner = this, Method = pMethod, Time = Time.time + pTime, Repeat = pRepeatRate });
        }
        public void CancelInvoke() { EngineHost.sInvokes.RemoveAll(pI => pI.Owner == this); }
        public void CancelInvoke(string pMethod) { EngineHost.sInvokes.RemoveAll(pI => pI.Owner == this && pI.Method == pMethod); }
        public bool IsInvoking() { return EngineHost.sInvokes.Exists(pI => pI.Owner == this); }
        public bool IsInvoking(string pMethod) { return EngineHost.sInvokes.Exists(pI => pI.Owner == this && pI.Method == pMethod); }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;
        public WaitForSeconds(float pSeconds) { mSeconds = pSeconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> mPredicate;
        public WaitUntil(Func<bool> pPredicate) { mPredicate = pPredicate; }
        public override bool keepWaiting { get { return !mPredicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> mPredicate;
        public WaitWhile(Func<bool> pPredicate) { mPredicate = pPredicate; }
        public override bool keepWaiting { get { return mPredicate(); } }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float mUntil;
        public WaitForSecondsRealtime(float pTime) { mUntil = Time.realtimeSinceStartup + pTime; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < mUntil; } }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; }
    }

    /// A running coroutine: a stack of enumerators (nested IEnumerators are pushed) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind { None, Frame, Seconds, EndOfFrame, Routine }
        internal readonly MonoBehaviour mOwner;
        internal readonly IEnumerator mRoot;
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> mWaiters = new List<Coroutine>();
        internal string mMethodName;
        internal WaitKind mWait;
        internal int mTargetFrame;
        internal float mUntil;
        internal bool mDone;

        internal Coroutine(MonoBehaviour pOwner, IEnumerator pRoutine) { mOwner = pOwner; mRoot = pRoutine; mStack.Push(pRoutine); }

        internal void Step()
        {
            mWait = WaitKind.None;
            while (!mDone)
            {
                IEnumerator tTop = mStack.Peek();
                bool tMoved;
                try { tMoved = tTop.MoveNext(); }
                catch (Exception tE) { Debug.LogException(tE); Stop(); return; }
                if (mDone) return;
                if (!tMoved)
                {
                    mStack.Pop();
                    if (mStack.Count == 0) { Stop(); return; }
                    continue;
                }
                object tCur = tTop.Current;
                if (tCur is WaitForSeconds)
                {
                    mUntil = Time.time + ((WaitForSeconds)tCur).mSeconds;
                    Wait(WaitKind.Seconds, EngineHost.sFrameSerial + 1);
                }
                else if (tCur is WaitForEndOfFrame) Wait(WaitKind.EndOfFrame, EngineHost.sEndOfFrameDone ? EngineHost.sFrameSerial + 1 : EngineHost.sFrameSerial);
                else if (tCur is Coroutine)
                {
                    Coroutine tOther = (Coroutine)tCur;
                    if (tOther.mDone) continue;
                    tOther.mWaiters.Add(this);
                    Wait(WaitKind.Routine, 0);
                }
                else if (tCur is IEnumerator) { mStack.Push((IEnumerator)tCur); continue; }
                else Wait(WaitKind.Frame, EngineHost.sFrameSerial + 1);
                return;
            }
        }

        private void Wait(WaitKind pKind, int pTarget) { mWait = pKind; mTargetFrame = pTarget; }

        /// Ends the coroutine; coroutines waiting on it go on.
        internal void Stop()
        {
            if (mDone) return;
            mDone = true;
            mOwner.mCoroutines.Remove(this);
            foreach (Coroutine tW in mWaiters.ToArray())
            {
                if (!tW.mDone && tW.mWait == WaitKind.Routine) tW.Step();
            }
            mWaiters.Clear();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 mLocalPosition;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();

        protected Transform() { }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = Quaternion.Normalize(value); } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
        public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 tM = Matrix4x4.TRS(mLocalPosition, mLocalRotation, mLocalScale);
                return mParent == null ? tM : mParent.localToWorldMatrix * tM;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// Product of the scales along the chain (exact without skew), as Unity's lossyScale.
        public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public Transform root { get { Transform tT = this; while (tT.mParent != null) tT = tT.mParent; return tT; } }
        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int pIndex) { return mChildren[pIndex]; }
        public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

        public void SetParent(Transform pParent) { SetParent(pParent, true); }
        public void SetParent(Transform pParent, bool pWorldPositionStays)
        {
            if (pParent == mParent) return;
            for (Transform tT = pParent; tT != null; tT = tT.mParent)
            {
                if (tT == this) { Debug.LogError("Can't parent a transform under itself"); return; }
            }
            Vector3 tPos = position, tScale = lossyScale;
            Quaternion tRot = rotation;
            if (mParent != null) mParent.mChildren.Remove(this);
            mParent = pParent;
            if (pParent != null) pParent.mChildren.Add(this);
            if (pWorldPositionStays)
            {
                position = tPos;
                rotation = tRot;
                Vector3 tPs = pParent == null ? Vector3.one : pParent.lossyScale;
                mLocalScale = new Vector3(Div(tScale.x, tPs.x), Div(tScale.y, tPs.y), Div(tScale.z, tPs.z));
            }
            EngineHost.Refresh(mGameObject);
        }
        private static float Div(float pA, float pB) { return Math.Abs(pB) < 1e-12f ? pA : pA / pB; }

        public Transform Find(string pPath)
        {
            Transform tT = this;
            foreach (string tPart in pPath.Split('/'))
            {
                if (tPart.Length == 0) continue;
                Transform tNext = null;
                foreach (Transform tC in tT.mChildren) if (tC.mGameObject.mName == tPart) { tNext = tC; break; }
                if (tNext == null) return null;
                tT = tNext;
            }
            return tT;
        }
        public Transform FindChild(string pPath) { return Find(pPath); }
        public bool IsChildOf(Transform pParent)
        {
            for (Transform tT = this; tT != null; tT = tT.mParent) if (tT == pParent) return true;
            return false;
        }
        public void DetachChildren() { foreach (Transform tC in mChildren.ToArray()) tC.SetParent(null); }
        public int GetSiblingIndex() { return mParent == null ? 0 : mParent.mChildren.IndexOf(this); }
        public void SetSiblingIndex(int pIndex)
        {
            if (mParent == null) return;
            mParent.mChildren.Remove(this);
            mParent.mChildren.Insert(Mathf.Clamp(pIndex, 0, mParent.mChildren.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Vector3 TransformPoint(Vector3 pPoint) { return localToWorldMatrix.MultiplyPoint3x4(pPoint); }
        public Vector3 TransformPoint(float pX, float pY, float pZ) { return TransformPoint(new Vector3(pX, pY, pZ)); }
        public Vector3 InverseTransformPoint(Vector3 pPoint) { return worldToLocalMatrix.MultiplyPoint3x4(pPoint); }
        public Vector3 InverseTransformPoint(float pX, float pY, float pZ) { return InverseTransformPoint(new Vector3(pX, pY, pZ)); }
        public Vector3 TransformDirection(Vector3 pDir) { return rotation * pDir; }
        public Vector3 InverseTransformDirection(Vector3 pDir) { return Quaternion.Inverse(rotation) * pDir; }
        public Vector3 TransformVector(Vector3 pV) { return localToWorldMatrix.MultiplyVector(pV); }
        public Vector3 InverseTransformVector(Vector3 pV) { return worldToLocalMatrix.MultiplyVector(pV); }

        public void Rotate(Vector3 pEulers) { Rotate(pEulers, Space.Self); }
        public void Rotate(Vector3 pEulers, Space pRelativeTo)
        {
            Quaternion tRot = Quaternion.Euler(pEulers);
            if (pRelativeTo == Space.Self) localRotation = mLocalRotation * tRot;
            else rotation = tRot * rotation;
        }
        public void Rotate(float pX, float pY, float pZ) { Rotate(new Vector3(pX, pY, pZ), Space.Self); }
        public void Rotate(float pX, float pY, float pZ, Space pRelativeTo) { Rotate(new Vector3(pX, pY, pZ), pRelativeTo); }
        public void Rotate(Vector3 pAxis, float pAngle) { Rotate(pAxis, pAngle, Space.Self); }
        public void Rotate(Vector3 pAxis, float pAngle, Space pRelativeTo)
        {
            if (pRelativeTo == Space.Self) localRotation = mLocalRotation * Quaternion.AngleAxis(pAngle, pAxis);
            else rotation = Quaternion.AngleAxis(pAngle, pAxis) * rotation;
        }
        public void RotateAround(Vector3 pPoint, Vector3 pAxis, float pAngle)
        {
            Quaternion tQ = Quaternion.AngleAxis(pAngle, pAxis);
            position = pPoint + tQ * (position - pPoint);
            rotation = tQ * rotation;
        }
        public void Translate(Vector3 pTranslation) { Translate(pTranslation, Space.Self); }
        public void Translate(Vector3 pTranslation, Space pRelativeTo)
        {
            position += pRelativeTo == Space.Self ? TransformDirection(pTranslation) : pTranslation;
        }
        public void Translate(float pX, float pY, float pZ) { Translate(new Vector3(pX, pY, pZ), Space.Self); }
        public void Translate(float pX, float pY, float pZ, Space pRelativeTo) { Translate(new Vector3(pX, pY, pZ), pRelativeTo); }
        public void Translate(Vector3 pTranslation, Transform pRelativeTo)
        {
            position += pRelativeTo != null ? pRelativeTo.TransformDirection(pTranslation) : pTranslation;
        }
        public void LookAt(Transform pTarget) { LookAt(pTarget.position, Vector3.up); }
        public void LookAt(Transform pTarget, Vector3 pWorldUp) { LookAt(pTarget.position, pWorldUp); }
        public void LookAt(Vector3 pWorldPosition) { LookAt(pWorldPosition, Vector3.up); }
        public void LookAt(Vector3 pWorldPosition, Vector3 pWorldUp)
        {
            Vector3 tDir = pWorldPosition - position;
            if (tDir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(tDir, pWorldUp);
        }
    }

    /// The frame loop, the object registry and the host's settings (see CONTRACTS.md).
    public static partial class EngineHost
    {
        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static readonly List<Component> sComponents = new List<Component>();
        internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> sPendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Invocation> sInvokes = new List<Invocation>();
        internal static int sFrameSerial;
        internal static bool sEndOfFrameDone = true;
        private static readonly Dictionary<string, MethodInfo> sMethodCache = new Dictionary<string, MethodInfo>();

        internal sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
        }

        /// The last exception thrown by a script called from the engine (logged, as Unity does).
        public static Exception LastException;

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject tGo in sObjects.ToArray())
            {
                if (!tGo.mDestroyed && !tGo.IsAsset) yield return tGo;
            }
        }

        /// Runs a frame: time, Start, Update, Invoke, coroutines (null/WaitForSeconds), animations, LateUpdate,
        /// WaitForEndOfFrame coroutines, OnGUI, pending Destroy, frameCount++.
        public static void Frame(float pDeltaTime = 1f / 30f)
        {
            sFrameSerial++;
            sEndOfFrameDone = false;
            BeginInputFrame();
            Time.Advance(pDeltaTime);
            foreach (Component tC in sComponents.ToArray())
            {
                if (!tC.mStarted && tC.mOnEnabled && !tC.mDestroyed) { tC.mStarted = true; tC.EngineStart(); }
            }
            RunPhase(0);
            foreach (Invocation tI in sInvokes.ToArray())
            {
                if (Time.time < tI.Time || !sInvokes.Contains(tI)) continue;
                if (!Object.Alive(tI.Owner)) { sInvokes.Remove(tI); continue; }
                if (!tI.Owner.gameObject.activeInHierarchy) continue;
                if (tI.Repeat > 0f) tI.Time += tI.Repeat; else sInvokes.Remove(tI);
                MethodInfo tM = FindMethod(tI.Owner.GetType(), tI.Method, 0);
                if (tM != null) Invoke(tI.Owner, tM, null);
                else Debug.LogError("Trying to Invoke method: " + tI.Owner.GetType().Name + "." + tI.Method + " couldn't be called.");
            }
            foreach (Coroutine tC in sCoroutines.ToArray())
            {
                if (tC.mDone || tC.mTargetFrame > sFrameSerial) continue;
                if (tC.mWait == Coroutine.WaitKind.Frame || (tC.mWait == Coroutine.WaitKind.Seconds && Time.time >= tC.mUntil)) tC.Step();
            }
            RunPhase(1);
            RunPhase(2);
            sEndOfFrameDone = true;
            foreach (Coroutine tC in sCoroutines.ToArray())
            {
                if (!tC.mDone && tC.mWait == Coroutine.WaitKind.EndOfFrame && tC.mTargetFrame <= sFrameSerial) tC.Step();
            }
            GuiLabels.Clear();
            GuiTextures.Clear();
            RunPhase(3);
            foreach (KeyValuePair<Object, float> tP in sPendingDestroy.ToArray())
            {
                if (tP.Value <= Time.time) { sPendingDestroy.Remove(tP); DestroyNow(tP.Key); }
            }
            sObjects.RemoveAll(pG => pG.mDestroyed);
            sComponents.RemoveAll(pC => pC.mDestroyed);
            sCoroutines.RemoveAll(pC => pC.mDone);
            Time.sFrameCount++;
            EndInputFrame();
        }

        public static void Frames(int pCount, float pDeltaTime = 1f / 30f)
        {
            for (int tI = 0; tI < pCount; tI++) Frame(pDeltaTime);
        }

        /// Runs frames until pDone() is true (checked before each frame); false if pMaxFrames ran out.
        public static bool RunUntil(Func<bool> pDone, int pMaxFrames, float pDeltaTime = 1f / 30f)
        {
            for (int tI = 0; tI < pMaxFrames; tI++)
            {
                if (pDone()) return true;
                Frame(pDeltaTime);
            }
            return pDone();
        }

        private static void RunPhase(int pPhase)
        {
            foreach (Component tC in sComponents.ToArray())
            {
                if (tC.mOnEnabled && tC.mStarted && !tC.mDestroyed) tC.EngineFrame(pPhase);
            }
        }

        /// Delivers OnApplicationPause(pPaused) to the live behaviours.
        public static void Pause(bool pPaused)
        {
            foreach (Component tC in sComponents.ToArray())
            {
                MonoBehaviour tB = tC as MonoBehaviour;
                if (tB != null && tB.mOnEnabled && !tB.mDestroyed && tB.Methods.OnApplicationPause != null) tB.Call(tB.Methods.OnApplicationPause, pPaused);
            }
        }

        internal static void Refresh(GameObject pGo)
        {
            if (pGo == null || pGo.mDestroyed) return;
            foreach (Component tC in pGo.mComponents.ToArray()) tC.UpdateLiveState();
            foreach (Transform tChild in pGo.mTransform.mChildren.ToArray()) Refresh(tChild.mGameObject);
        }

        internal static object Invoke(object pTarget, MethodInfo pMethod, object[] pArgs)
        {
            try { return pMethod.Invoke(pTarget, pArgs); }
            catch (TargetInvocationException tE) { Debug.LogException(tE.InnerException ?? tE); return null; }
        }

        /// The most derived method pName (private too) with pArgs parameters (-1: 0 or 1).
        internal static MethodInfo FindMethod(Type pType, string pName, int pArgs)
        {
            string tKey = pType.FullName + "|" + pType.GetHashCode() + "|" + pName + "|" + pArgs;
            MethodInfo tFound;
            if (sMethodCache.TryGetValue(tKey, out tFound)) return tFound;
            for (Type tT = pType; tT != null && tFound == null; tT = tT.BaseType)
            {
                foreach (MethodInfo tM in tT.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int tCount = tM.GetParameters().Length;
                    if (tM.Name == pName && !tM.IsGenericMethodDefinition && (tCount == pArgs || (pArgs < 0 && tCount <= 1)))
                    {
                        if (tFound == null || tCount == 0) tFound = tM;
                    }
                }
            }
            sMethodCache[tKey] = tFound;
            return tFound;
        }

        /// SendMessage: every MonoBehaviour of an active object with a method pMethod (0 or 1 parameter).
        internal static bool Send(GameObject pGo, string pMethod, object pValue, bool pHasValue, SendMessageOptions pOptions)
        {
            bool tAny = false;
            if (pGo.activeInHierarchy)
            {
                foreach (Component tC in pGo.mComponents.ToArray())
                {
                    if (!(tC is MonoBehaviour) || tC.mDestroyed) continue;
                    MethodInfo tM = FindMethod(tC.GetType(), pMethod, pHasValue ? 1 : 0) ?? FindMethod(tC.GetType(), pMethod, pHasValue ? 0 : 1);
                    if (tM == null) continue;
                    tAny = true;
                    ParameterInfo[] tPs = tM.GetParameters();
                    object[] tArgs = null;
                    if (tPs.Length == 1)
                    {
                        Type tPt = tPs[0].ParameterType;
                        tArgs = new[] { pValue != null || !tPt.IsValueType ? pValue : Activator.CreateInstance(tPt) };
                    }
                    Invoke(tC, tM, tArgs);
                }
            }
            if (!tAny && pOptions == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + pMethod + " has no receiver!");
            return tAny;
        }

        internal static void DestroyNow(Object pObj)
        {
            if (!Object.Alive(pObj)) return;
            if (pObj is GameObject)
            {
                GameObject tGo = (GameObject)pObj;
                Transform tParent = tGo.mTransform.mParent;
                if (tParent != null) tParent.mChildren.Remove(tGo.mTransform);
                tGo.mTransform.mParent = null;
                DestroyTree(tGo);
            }
            else if (pObj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (pObj is Component)
            {
                Component tC = (Component)pObj;
                if (tC.mGameObject != null) tC.mGameObject.mComponents.Remove(tC);
                Kill(tC);
            }
            else pObj.mDestroyed = true;
        }

        private static void DestroyTree(GameObject pGo)
        {
            foreach (Component tC in pGo.mComponents.ToArray()) Kill(tC);
            foreach (Transform tChild in pGo.mTransform.mChildren.ToArray()) DestroyTree(tChild.mGameObject);
            pGo.mDestroyed = true;
        }

        private static void Kill(Component pC)
        {
            if (pC.mDestroyed) return;
            if (pC.mOnEnabled) { pC.mOnEnabled = false; pC.EngineDisable(); }
            pC.EngineInactive();
            sInvokes.RemoveAll(pI => pI.Owner == pC);
            if (pC.mAwoken) pC.EngineDestroy();
            if (pC is MonoBehaviour) ((MonoBehaviour)pC).StopAllCoroutines();
            pC.mDestroyed = true;
        }

        /// Instantiate: deep copy of a GameObject hierarchy (or of a component's GameObject, or a plain asset copy).
        internal static Object Clone(Object pOriginal, Transform pParent, bool pWorldStays, Vector3? pPos, Quaternion? pRot)
        {
            if (!Object.Alive(pOriginal)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject tSrc = pOriginal as GameObject ?? (pOriginal is Component ? ((Component)pOriginal).mGameObject : null);
            if (tSrc == null)
            {
                Object tCopy = pOriginal.ShallowCopy();
                tCopy.mDestroyed = false;
                tCopy.mInstanceId = new Object().mInstanceId;
                tCopy.mName = pOriginal.mName + "(Clone)";
                tCopy.AfterCopy();
                return tCopy;
            }
            Dictionary<object, object> tMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> tPairs = new List<KeyValuePair<Component, Component>>();
            GameObject tRoot = CopyTree(tSrc, null, tMap, tPairs);
            tRoot.mName = tSrc.mName + "(Clone)";
            foreach (KeyValuePair<Component, Component> tP in tPairs)
            {
                CopyFields(tP.Key, tP.Value, tP.Key.GetType(), tMap);
                if (tP.Key is Behaviour) ((Behaviour)tP.Value).mEnabled = ((Behaviour)tP.Key).mEnabled;
                tP.Value.AfterCopy();
            }
            if (pParent != null) tRoot.mTransform.SetParent(pParent, pWorldStays);
            if (pPos.HasValue) tRoot.mTransform.position = pPos.Value;
            if (pRot.HasValue) tRoot.mTransform.rotation = pRot.Value;
            Refresh(tRoot);
            return tMap[pOriginal] as Object;
        }

        private static GameObject CopyTree(GameObject pSrc, Transform pParent, Dictionary<object, object> pMap, List<KeyValuePair<Component, Component>> pPairs)
        {
            GameObject tGo = new GameObject(pSrc.mName);
            tGo.mActiveSelf = pSrc.mActiveSelf;
            tGo.tag = pSrc.tag;
            tGo.layer = pSrc.layer;
            Transform tT = tGo.mTransform, tS = pSrc.mTransform;
            tT.mLocalPosition = tS.mLocalPosition;
            tT.mLocalRotation = tS.mLocalRotation;
            tT.mLocalScale = tS.mLocalScale;
            tT.mParent = pParent;
            if (pParent != null) pParent.mChildren.Add(tT);
            pMap[pSrc] = tGo;
            pMap[tS] = tT;
            foreach (Component tC in pSrc.mComponents)
            {
                if (tC is Transform || tC.mDestroyed) continue;
                Component tNew = tGo.AttachNew(tC.GetType());
                pMap[tC] = tNew;
                pPairs.Add(new KeyValuePair<Component, Component>(tC, tNew));
            }
            foreach (Transform tChild in tS.mChildren) CopyTree(tChild.mGameObject, tT, pMap, pPairs);
            return tGo;
        }

        private static bool IsEngineBase(Type pType)
        {
            return pType == typeof(Object) || pType == typeof(Component) || pType == typeof(Behaviour) || pType == typeof(MonoBehaviour)
                || pType == typeof(object);
        }

        private static void CopyFields(object pSrc, object pDst, Type pType, Dictionary<object, object> pMap)
        {
            for (Type tT = pType; tT != null && !IsEngineBase(tT); tT = tT.BaseType)
            {
                foreach (FieldInfo tF in tT.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    tF.SetValue(pDst, CopyValue(tF.GetValue(pSrc), pMap));
                }
            }
        }

        /// Engine objects inside the copy are remapped; arrays, lists and [Serializable] game classes are copied deeply.
        private static object CopyValue(object pValue, Dictionary<object, object> pMap)
        {
            if (pValue == null) return null;
            object tMapped;
            if (pValue is Object) return pMap.TryGetValue(pValue, out tMapped) ? tMapped : pValue;
            Type tType = pValue.GetType();
            if (tType.IsValueType || pValue is string || pValue is Delegate) return pValue;
            if (pMap.TryGetValue(pValue, out tMapped)) return tMapped;
            if (pValue is Array)
            {
                Array tSrc = (Array)pValue;
                Array tDst = (Array)tSrc.Clone();
                pMap[pValue] = tDst;
                Type tElem = tType.GetElementType();
                if (!tElem.IsPrimitive && !tElem.IsEnum && tSrc.Rank == 1)
                {
                    for (int tI = 0; tI < tSrc.Length; tI++) tDst.SetValue(CopyValue(tSrc.GetValue(tI), pMap), tI);
                }
                return tDst;
            }
            if (tType.IsGenericType && tType.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList tDst = (IList)Activator.CreateInstance(tType);
                pMap[pValue] = tDst;
                foreach (object tItem in (IList)pValue) tDst.Add(CopyValue(tItem, pMap));
                return tDst;
            }
            string tNs = tType.Namespace ?? "";
            if (tType.IsDefined(typeof(SerializableAttribute), false) && !tNs.StartsWith("System"))
            {
                object tDst = RuntimeHelpers.GetUninitializedObject(tType);
                pMap[pValue] = tDst;
                CopyFields(pValue, tDst, tType, pMap);
                return tDst;
            }
            return pValue;
        }
    }
}
