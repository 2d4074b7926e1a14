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

        public static void DontDestroyOnLoad(Object pTarget)
        {
            GameObject tGo = pTarget as GameObject ?? (pTarget is Component ? ((Component)pTarget).gameObject : null);
            // Marks the root of the hierarchy even when the target is a child; Unity applies
            // DontDestroyOnLoad only to root objects and warns otherwise.
            if (tGo != null) tGo.transform.root.gameObject.mKeepOnLoad = true;
        }

        public static Object Instantiate(Object pOriginal) { return EngineHost.Clone(pOriginal); }
        public static T Instantiate<T>(T pOriginal) where T : Object { return (T)Instantiate((Object)pOriginal); }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
        internal virtual void AfterCopy() { }

        public static T FindObjectOfType<T>() where T : Object { T[] tAll = FindObjectsOfType<T>(); return tAll.Length > 0 ? tAll[0] : null; }
        /// Components on active scene objects only (not assets), as Unity.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> tList = new List<T>();
            foreach (GameObject tGo in EngineHost.SceneObjects())
            {
                if (tGo.activeInHierarchy) tList.AddRange(Array.ConvertAll(tGo.GetComponents<T>(), pC => pC));
            }
            return tList.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal Transform mTransform;
        internal bool mActiveSelf = true, mAssetRoot, mKeepOnLoad;
        private string mTag = "Untagged";

        public GameObject(string pName)
        {
            mName = pName;
            mTransform = (Transform)AttachNew(typeof(Transform));
            EngineHost.sObjects.Add(this);
        }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here and null becomes Untagged; Unity throws for a tag
        /// not defined in the tag manager.
        /// </summary>
        public string tag { get { return mTag; } set { mTag = value ?? "Untagged"; } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return mActiveSelf && !mDestroyed && (mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy); }
        }
        public bool CompareTag(string pTag) { return mTag == pTag; }
        internal bool IsAsset { get { return mTransform.root.mGameObject.mAssetRoot; } }
        /// In the scene and active: its behaviours get lifecycle calls.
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
                if (GetComponent(tReq.m_Type0) == null) AddComponent(tReq.m_Type0);
            }
            // Nothing stops a second Transform from being attached here; Unity refuses to add a
            // Transform component and logs an error.
            Component tC = AttachNew(pType);
            tC.UpdateLiveState();
            return tC;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type pType) { return mComponents.Find(pC => pType.IsInstanceOfType(pC)); }
        public T[] GetComponents<T>() { return mComponents.FindAll(pC => pC is T).ConvertAll(pC => (T)(object)pC).ToArray(); }

        /// Depth first from this object; inactive objects are skipped unless pIncludeInactive.
        internal void Collect(List<Component> pList, Type pType, bool pIncludeInactive, bool pFirstOnly)
        {
            if (!pIncludeInactive && !activeInHierarchy) return;
            foreach (Component tC in mComponents)
            {
                if (pType.IsInstanceOfType(tC)) { pList.Add(tC); if (pFirstOnly) return; }
            }
            foreach (Transform tChild in mTransform.mChildren)
            {
                if (pFirstOnly && pList.Count > 0) return;
                tChild.mGameObject.Collect(pList, pType, pIncludeInactive, pFirstOnly);
            }
        }
        public T GetComponentInChildren<T>(bool pIncludeInactive = false)
        {
            List<Component> tList = new List<Component>();
            Collect(tList, typeof(T), pIncludeInactive, true);
            return tList.Count > 0 ? (T)(object)tList[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), pIncludeInactive), pC => (T)(object)pC);
        }
        public Component[] GetComponentsInChildren(Type pType, bool pIncludeInactive = false)
        {
            List<Component> tList = new List<Component>();
            Collect(tList, pType, pIncludeInactive, false);
            return tList.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (Transform tT = mTransform; tT != null; tT = tT.mParent)
            {
                Component tC = tT.mGameObject.GetComponent(typeof(T));
                if (tC != null && tT.mGameObject.activeInHierarchy) return (T)(object)tC;
            }
            return default(T);
        }

        public void SendMessage(string pMethod, object pValue, SendMessageOptions pOptions) { EngineHost.Send(this, pMethod, pValue, pOptions); }
        public void SendMessage(string pMethod, SendMessageOptions pOptions) { EngineHost.Send(this, pMethod, null, pOptions); }

        /// Active scene objects only.
        public static GameObject Find(string pName)
        {
            // Matches the whole name only; Unity's GameObject.Find treats a name containing '/' as
            // a path through the hierarchy.
            foreach (GameObject tGo in EngineHost.SceneObjects()) if (tGo.mName == pName && tGo.activeInHierarchy) return tGo;
            return null;
        }
        public static GameObject FindWithTag(string pTag) { return FindGameObjectWithTag(pTag); }
        public static GameObject FindGameObjectWithTag(string pTag)
        {
            foreach (GameObject tGo in EngineHost.SceneObjects()) if (tGo.mTag == pTag && tGo.activeInHierarchy) return tGo;
            return null;
        }
    }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject sConstructing;
        internal GameObject mGameObject;
        internal bool mAwoken, mOnEnabled, mStarted;

        /// <summary>
        /// Created with new outside AddComponent, the component has a null gameObject and no
        /// message is logged; Unity warns when a MonoBehaviour is created with new.
        /// </summary>
        public Component() { mGameObject = sConstructing; }

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject == null ? null : mGameObject.mTransform; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
        internal override string GetName() { return mGameObject == null ? mName : mGameObject.mName; }
        internal override void SetName(string pName) { if (mGameObject == null) mName = pName; else mGameObject.mName = pName; }

        internal virtual bool LifecycleEnabled { get { return true; } }

        /// Awake when first live, OnEnable/OnDisable on transitions; leaving the live state stops coroutines.
        internal void UpdateLiveState()
        {
            if (mDestroyed || mGameObject == null) return;
            if (mGameObject.IsLive && !mAwoken)
            {
                mAwoken = true;
                EngineAwake();
                if (mDestroyed) return;
            }
            bool tLive = mGameObject.IsLive, tOn = tLive && LifecycleEnabled && mAwoken;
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
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool pIncludeInactive = false) { return mGameObject.GetComponentInChildren<T>(pIncludeInactive); }
        public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false) { return mGameObject.GetComponentsInChildren<T>(pIncludeInactive); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        public bool enabled { get { return mEnabled; } set { if (mEnabled != value) { mEnabled = value; UpdateLiveState(); } } }
        internal override bool LifecycleEnabled { get { return mEnabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Only these eight messages are called by the frame loop; FixedUpdate and Unity's other
        /// messages, such as physics callbacks, are not called by it.
        /// </summary>
        private static readonly string[] sMessages = { "Awake", "OnEnable", "OnDisable", "Start", "Update", "LateUpdate", "OnGUI", "OnDestroy" };
        private static readonly Dictionary<Type, MethodInfo[]> sLives = new Dictionary<Type, MethodInfo[]>();
        internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

        /// Calls the script's own lifecycle method (found by name on the runtime type, private too) if it has one.
        internal object Call(int pIndex)
        {
            MethodInfo[] tLife;
            if (!sLives.TryGetValue(GetType(), out tLife))
            {
                tLife = Array.ConvertAll(sMessages, pName => EngineHost.FindMethod(GetType(), pName, 0));
                sLives[GetType()] = tLife;
            }
            return tLife[pIndex] == null ? null : EngineHost.Invoke(this, tLife[pIndex], null);
        }

        internal override void EngineAwake() { Call(0); }
        internal override void EngineEnable() { Call(1); }
        internal override void EngineDisable() { Call(2); }
        internal override void EngineInactive() { StopAllCoroutines(); }
        internal override void EngineDestroy() { Call(7); }
        /// Start may be a coroutine.
        internal override void EngineStart()
        {
            IEnumerator tRoutine = Call(3) as IEnumerator;
            if (tRoutine != null) StartCoroutine(tRoutine);
        }
        /// <summary>
        /// OnGUI runs once per frame here; Unity calls it once for each GUI event, so at least for
        /// a layout and a repaint pass.
        /// </summary>
        internal override void EngineFrame(int pPhase) { if (pPhase != 1) Call(pPhase == 0 ? 4 : pPhase == 2 ? 5 : 6); }

        /// Runs the first step now; coroutines stop when the GameObject is deactivated or destroyed, not when disabled.
        public Coroutine StartCoroutine(IEnumerator pRoutine)
        {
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
        public void StopAllCoroutines() { foreach (Coroutine tC in mCoroutines.ToArray()) tC.Stop(); }
    }

    public sealed class WaitForEndOfFrame { }
    public sealed class WaitForSeconds
    {
        internal float mSeconds;
        public WaitForSeconds(float pSeconds) { mSeconds = pSeconds; }
    }
    public class AsyncOperation { }

    /// A running coroutine: a stack of enumerators (a yielded IEnumerator is pushed) and what it waits for.
    public sealed class Coroutine
    {
        internal enum WaitKind { Frame, Seconds, EndOfFrame, Routine }
        internal readonly MonoBehaviour mOwner;
        private readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        private readonly List<Coroutine> mWaiters = new List<Coroutine>();
        internal WaitKind mWait;
        internal int mTargetFrame;
        internal float mUntil;
        internal bool mDone;

        internal Coroutine(MonoBehaviour pOwner, IEnumerator pRoutine) { mOwner = pOwner; mStack.Push(pRoutine); }

        internal void Step()
        {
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
                // Yielded values other than IEnumerator, Coroutine, WaitForSeconds and
                // WaitForEndOfFrame wait one frame here, so a yielded AsyncOperation does not hold
                // the coroutine until it is done, as it does in Unity.
                object tCur = tTop.Current;
                if (tCur is IEnumerator) { mStack.Push((IEnumerator)tCur); continue; }
                Coroutine tOther = tCur as Coroutine;
                if (tOther != null && tOther.mDone) continue;
                if (tOther != null) { tOther.mWaiters.Add(this); Wait(WaitKind.Routine, 0); }
                else if (tCur is WaitForSeconds)
                {
                    mUntil = Time.time + ((WaitForSeconds)tCur).mSeconds;
                    Wait(WaitKind.Seconds, EngineHost.sFrameSerial + 1);
                }
                else if (tCur is WaitForEndOfFrame) Wait(WaitKind.EndOfFrame, EngineHost.sFrameSerial + (EngineHost.sEndOfFrameDone ? 1 : 0));
                else Wait(WaitKind.Frame, EngineHost.sFrameSerial + 1);
                return;
            }
        }

        private void Wait(WaitKind pKind, int pTarget) { mWait = pKind; mTargetFrame = pTarget; }

        /// Ends the coroutine; coroutines waiting on it go on at once.
        internal void Stop()
        {
            if (mDone) return;
            mDone = true;
            mOwner.mCoroutines.Remove(this);
            foreach (Coroutine tW in mWaiters) if (!tW.mDone && tW.mWait == WaitKind.Routine) tW.Step();
            mWaiters.Clear();
        }
    }

    public class Transform : Component
    {
        internal Vector3 mLocalPosition, mLocalScale = Vector3.one;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = Quaternion.Normalize(value); } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
        public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }

        internal Affine LocalToWorld
        {
            get
            {
                Affine tM = Affine.TRS(mLocalPosition, mLocalRotation, mLocalScale);
                return mParent == null ? tM : mParent.LocalToWorld * tM;
            }
        }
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
        /// Product of the scales up the chain, as Unity's lossyScale (exact without skew).
        public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public Transform root { get { return mParent == null ? this : mParent.root; } }
        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int pIndex) { return mChildren[pIndex]; }

        public void SetParent(Transform pParent, bool pWorldPositionStays)
        {
            if (pParent == mParent) return;
            if (pParent != null && pParent.IsChildOf(this)) { Debug.LogError("Can't parent a transform under itself"); return; }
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
                mLocalScale = new Vector3(tScale.x / NonZero(tPs.x), tScale.y / NonZero(tPs.y), tScale.z / NonZero(tPs.z));
            }
            EngineHost.Refresh(mGameObject);
        }
        private static float NonZero(float pV) { return Math.Abs(pV) < 1e-12f ? 1f : pV; }
        public bool IsChildOf(Transform pParent) { return this == pParent || (mParent != null && mParent.IsChildOf(pParent)); }

        /// A child by name, or a path "a/b" of child names.
        public Transform Find(string pPath)
        {
            Transform tT = this;
            foreach (string tPart in pPath.Split('/'))
            {
                if (tPart.Length > 0 && (tT = tT.mChildren.Find(pC => pC.mGameObject.mName == tPart)) == null) return null;
            }
            return tT;
        }

        public Vector3 TransformPoint(Vector3 pPoint) { return LocalToWorld.Point(pPoint); }
        public Vector3 InverseTransformPoint(Vector3 pPoint) { return LocalToWorld.Inverse().Point(pPoint); }

        public void Rotate(Vector3 pEulers) { localRotation = mLocalRotation * Quaternion.Euler(pEulers); }
        public void LookAt(Transform pTarget) { LookAt(pTarget.position, Vector3.up); }
        public void LookAt(Vector3 pWorldPosition) { LookAt(pWorldPosition, Vector3.up); }
        public void LookAt(Vector3 pWorldPosition, Vector3 pWorldUp)
        {
            Vector3 tDir = pWorldPosition - position;
            if (tDir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(tDir, pWorldUp);
        }
    }

    /// The frame loop and the object registry (the host's settings are in Systems.cs).
    public static partial class EngineHost
    {
        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static readonly List<Component> sComponents = new List<Component>();
        internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> sPendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static int sFrameSerial;
        internal static bool sEndOfFrameDone = true;
        private static readonly Dictionary<string, MethodInfo> sMethodCache = new Dictionary<string, MethodInfo>();

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject tGo in sObjects.ToArray()) if (!tGo.mDestroyed && !tGo.IsAsset) yield return tGo;
        }

        /// One 1/30 s frame: time, Start, Update, coroutines on null/WaitForSeconds, animations, LateUpdate,
        /// WaitForEndOfFrame coroutines, OnGUI, pending Destroy, frameCount++.
        public static void Frame()
        {
            sFrameSerial++;
            sEndOfFrameDone = false;
            BeginInputFrame();
            // Each frame advances time by exactly 1/30 s; Unity's frame time follows the real
            // frame rate.
            Time.Advance(1f / 30f);
            foreach (Component tC in sComponents.ToArray())
            {
                if (!tC.mStarted && tC.mOnEnabled && !tC.mDestroyed) { tC.mStarted = true; tC.EngineStart(); }
            }
            RunPhase(0);
            foreach (Coroutine tC in sCoroutines.ToArray())
            {
                if (tC.mDone || tC.mTargetFrame > sFrameSerial) continue;
                if (tC.mWait == Coroutine.WaitKind.Frame || (tC.mWait == Coroutine.WaitKind.Seconds && Time.time >= tC.mUntil)) tC.Step();
            }
            RunPhase(1);
            RunPhase(2);
            GuiLabels.Clear();
            GuiTextures.Clear();
            RunPhase(3);
            sEndOfFrameDone = true;
            foreach (Coroutine tC in sCoroutines.ToArray())
            {
                if (!tC.mDone && tC.mWait == Coroutine.WaitKind.EndOfFrame && tC.mTargetFrame <= sFrameSerial) tC.Step();
            }
            foreach (KeyValuePair<Object, float> tP in sPendingDestroy.ToArray())
            {
                if (tP.Value <= Time.time) { sPendingDestroy.Remove(tP); DestroyNow(tP.Key); }
            }
            sObjects.RemoveAll(pG => pG.mDestroyed);
            sComponents.RemoveAll(pC => pC.mDestroyed);
            sCoroutines.RemoveAll(pC => pC.mDone);
            Time.sFrameCount++;
            sKeysThisFrame.Clear();
        }

        public static void Frames(int pCount)
        {
            for (int tI = 0; tI < pCount; tI++) Frame();
        }

        /// Runs frames until pDone() holds (checked before each frame); false if pMaxFrames ran out first.
        public static bool RunUntil(Func<bool> pDone, int pMaxFrames)
        {
            for (int tI = 0; tI < pMaxFrames && !pDone(); tI++) Frame();
            return pDone();
        }

        private static void RunPhase(int pPhase)
        {
            foreach (Component tC in sComponents.ToArray())
            {
                if (tC.mOnEnabled && tC.mStarted && !tC.mDestroyed) tC.EngineFrame(pPhase);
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

        /// The most derived method pName (private too) taking pArgs parameters.
        internal static MethodInfo FindMethod(Type pType, string pName, int pArgs)
        {
            string tKey = pType.AssemblyQualifiedName + "|" + pName + "|" + pArgs;
            MethodInfo tFound;
            if (sMethodCache.TryGetValue(tKey, out tFound)) return tFound;
            for (Type tT = pType; tT != null && tFound == null; tT = tT.BaseType)
            {
                foreach (MethodInfo tM in tT.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (tM.Name == pName && !tM.IsGenericMethodDefinition && tM.GetParameters().Length == pArgs) { tFound = tM; break; }
                }
            }
            return sMethodCache[tKey] = tFound;
        }

        /// SendMessage: each script of an active object with a method pMethod taking the value (or nothing).
        internal static bool Send(GameObject pGo, string pMethod, object pValue, SendMessageOptions pOptions, AnimationEvent pEvent = null)
        {
            bool tAny = false;
            foreach (Component tC in pGo.activeInHierarchy ? pGo.mComponents.ToArray() : new Component[0])
            {
                if (!(tC is MonoBehaviour) || tC.mDestroyed) continue;
                int tFirst = pValue != null || pEvent != null ? 1 : 0;
                MethodInfo tM = FindMethod(tC.GetType(), pMethod, tFirst) ?? FindMethod(tC.GetType(), pMethod, 1 - tFirst);
                if (tM == null) continue;
                tAny = true;
                object[] tArgs = null;
                if (tM.GetParameters().Length == 1)
                {
                    Type tType = tM.GetParameters()[0].ParameterType;
                    object tArg = pEvent == null ? pValue : tType == typeof(AnimationEvent) ? pEvent : null;
                    tArgs = new[] { tArg == null && tType.IsValueType ? Activator.CreateInstance(tType) : tArg };
                }
                Invoke(tC, tM, tArgs);
            }
            if (!tAny && pOptions == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + pMethod + " has no receiver!");
            return tAny;
        }

        internal static void DestroyNow(Object pObj)
        {
            if (!Object.Alive(pObj)) return;
            GameObject tGo = pObj as GameObject;
            Component tC = pObj as Component;
            if (tGo != null)
            {
                if (tGo.mTransform.mParent != null) tGo.mTransform.mParent.mChildren.Remove(tGo.mTransform);
                tGo.mTransform.mParent = null;
                DestroyTree(tGo);
            }
            else if (pObj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (tC != null)
            {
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
            if (pC.mAwoken) pC.EngineDestroy();
            pC.mDestroyed = true;
        }

        /// Instantiate: a deep copy of a GameObject hierarchy (of a component's GameObject), or a copy of an asset.
        internal static Object Clone(Object pOriginal)
        {
            if (!Object.Alive(pOriginal)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject tSrc = pOriginal as GameObject ?? (pOriginal is Component ? ((Component)pOriginal).mGameObject : null);
            if (tSrc == null)
            {
                Object tCopy = pOriginal.ShallowCopy();
                tCopy.mInstanceId = new Object().mInstanceId;
                tCopy.mName = pOriginal.mName + "(Clone)";
                tCopy.AfterCopy();
                return tCopy;
            }
            Dictionary<object, object> tMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> tPairs = new List<Component>();
            GameObject tRoot = CopyTree(tSrc, null, tMap, tPairs);
            tRoot.mName = tSrc.mName + "(Clone)";
            for (int tI = 0; tI < tPairs.Count; tI += 2)
            {
                CopyFields(tPairs[tI], tPairs[tI + 1], tPairs[tI].GetType(), tMap);
                if (tPairs[tI] is Behaviour) ((Behaviour)tPairs[tI + 1]).mEnabled = ((Behaviour)tPairs[tI]).mEnabled;
                tPairs[tI + 1].AfterCopy();
            }
            Refresh(tRoot);
            return (Object)tMap[pOriginal];
        }

        private static GameObject CopyTree(GameObject pSrc, Transform pParent, Dictionary<object, object> pMap, List<Component> pPairs)
        {
            GameObject tGo = new GameObject(pSrc.mName) { mActiveSelf = pSrc.mActiveSelf, tag = pSrc.tag };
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
                pPairs.Add(tC);
                pPairs.Add(tNew);
            }
            foreach (Transform tChild in tS.mChildren) CopyTree(tChild.mGameObject, tT, pMap, pPairs);
            return tGo;
        }

        /// Fields (public and private) up the class chain, above the engine's base classes.
        private static void CopyFields(object pSrc, object pDst, Type pType, Dictionary<object, object> pMap)
        {
            // Every instance field is copied, public or private, including those marked
            // NonSerialized; Unity's Instantiate copies only serialized fields, that is public or
            // SerializeField fields not marked NonSerialized.
            for (Type tT = pType; tT != typeof(MonoBehaviour) && tT != typeof(Behaviour) && tT != typeof(Component) && tT != typeof(object); tT = tT.BaseType)
            {
                foreach (FieldInfo tF in tT.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    tF.SetValue(pDst, CopyValue(tF.GetValue(pSrc), pMap));
                }
            }
        }

        /// Objects inside the copy are remapped; arrays, lists and [Serializable] game classes are copied deeply.
        private static object CopyValue(object pValue, Dictionary<object, object> pMap)
        {
            object tMapped;
            if (pValue == null) return null;
            if (pMap.TryGetValue(pValue, out tMapped)) return tMapped;
            Type tType = pValue.GetType();
            if (pValue is Object || tType.IsValueType || pValue is string || pValue is Delegate) return pValue;
            if (pValue is Array && tType.GetArrayRank() == 1)
            {
                Array tDst = (Array)((Array)pValue).Clone();
                pMap[pValue] = tDst;
                if (tType.GetElementType().IsPrimitive) return tDst;
                for (int tI = 0; tI < tDst.Length; tI++) tDst.SetValue(CopyValue(tDst.GetValue(tI), pMap), tI);
                return tDst;
            }
            if (tType.IsGenericType && tType.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList tDst = (IList)Activator.CreateInstance(tType);
                pMap[pValue] = tDst;
                foreach (object tItem in (IList)pValue) tDst.Add(CopyValue(tItem, pMap));
                return tDst;
            }
            // Other reference types, such as dictionaries or classes without [Serializable], are
            // shared between the original and the copy here; Unity does not serialize them, so its
            // clone keeps the value the new instance was created with.
            if (!tType.IsDefined(typeof(SerializableAttribute), false) || (tType.Namespace ?? "").StartsWith("System")) return pValue;
            object tCopy = RuntimeHelpers.GetUninitializedObject(tType);
            pMap[pValue] = tCopy;
            CopyFields(pValue, tCopy, tType, pMap);
            return tCopy;
        }
    }
}
