// Stand-in for the Unity engine's UnityEngine API: Time, Debug, PlayerPrefs, Application, Screen, Input, SystemInfo,
// Camera, Animation, AudioSource, ParticleSystem, colliders, GUI, Handheld, WebCamTexture, attributes, NavMeshAgent,
// and the host's settings (no renderer; the host drives frames through EngineHost).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Stands in for Unity's runtime services without a renderer or a device. Time moves forward
    /// only through Advance, and PlayerPrefs lives in a JSON file. Screen, platform, language,
    /// reachability and device facts are read from EngineHost fields. GUI calls are recorded into
    /// EngineHost lists instead of being drawn, and animation and audio state is tracked against
    /// scaled time alone. EngineHost also takes keys and registered resources for the next frames,
    /// and Reset clears all of this between runs while keeping the settings.
    /// </summary>
    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage { Chinese, English, German, Japanese, Korean, Russian }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum KeyCode { Escape = 27 }
    public enum WrapMode { Loop = 2 }
    public enum TextAnchor { MiddleCenter }
    public enum AndroidActivityIndicatorStyle { Small = 2 }

    public static class Time
    {
        private static double sTime, sUnscaledTime;
        internal static int sFrameCount;
        private static float sTimeScale = 1f;

        public static float time { get { return (float)sTime; } }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get { return (float)sUnscaledTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get { return sFrameCount; } }
        public static float timeScale { get { return sTimeScale; } set { sTimeScale = Math.Max(0f, value); } }

        internal static void Advance(float pDelta)
        {
            unscaledDeltaTime = pDelta;
            deltaTime = pDelta * sTimeScale;
            sTime += deltaTime;
            sUnscaledTime += pDelta;
        }

        internal static void Reset() { sTime = sUnscaledTime = 0; sFrameCount = 0; sTimeScale = 1f; deltaTime = unscaledDeltaTime = 0f; }
    }

    public static class Debug
    {
        /// <summary>
        /// Log output is dropped while EngineHost.Quiet is set, which Unity does not do; warnings,
        /// errors and exceptions here go to standard error whatever Quiet is.
        /// </summary>
        public static void Log(object pMessage) { if (!EngineHost.Quiet) Console.WriteLine(pMessage == null ? "Null" : pMessage.ToString()); }
        public static void LogWarning(object pMessage) { Console.Error.WriteLine("Warning: " + pMessage); }
        public static void LogError(object pMessage) { Console.Error.WriteLine("Error: " + pMessage); }
        public static void LogException(Exception pException) { Console.Error.WriteLine("Exception: " + pException); }
    }

    /// Kept as JSON ({key: "i:5" | "f:1.5" | "s:text"}) in PlayerPrefs.json in Application.persistentDataPath, written on
    /// every change.
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> sValues;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        private static Dictionary<string, string> Values { get { if (sValues == null) Load(); return sValues; } }

        internal static void Load()
        {
            sValues = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        /// The stored text of pKey when it was stored with type pType, else null.
        private static string Get(string pKey, char pType)
        {
            string tV;
            return Values.TryGetValue(pKey, out tV) && tV[0] == pType ? tV.Substring(2) : null;
        }
        private static void Set(string pKey, char pType, string pValue) { Values[pKey] = pType + ":" + pValue; Save(); }

        public static int GetInt(string pKey, int pDefault = 0) { string tV = Get(pKey, 'i'); return tV == null ? pDefault : int.Parse(tV, CultureInfo.InvariantCulture); }
        public static float GetFloat(string pKey, float pDefault = 0f) { string tV = Get(pKey, 'f'); return tV == null ? pDefault : float.Parse(tV, CultureInfo.InvariantCulture); }
        public static string GetString(string pKey, string pDefault = "") { return Get(pKey, 's') ?? pDefault; }
        public static void SetInt(string pKey, int pValue) { Set(pKey, 'i', pValue.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string pKey, float pValue) { Set(pKey, 'f', pValue.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string pKey, string pValue) { Set(pKey, 's', pValue ?? ""); }
        public static bool HasKey(string pKey) { return Values.ContainsKey(pKey); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public static class Application
    {
        internal static string sDataPath = Path.GetFullPath("Assets");

        public static string dataPath { get { return sDataPath; } }
        public static string streamingAssetsPath { get { return sDataPath + "/StreamingAssets"; } }
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
        public static RuntimePlatform platform { get { return EngineHost.Platform; } }
        public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }
        public static NetworkReachability internetReachability { get { return EngineHost.InternetReachability; } }

        /// Drops every scene object not kept with DontDestroyOnLoad, then lets the host build the level.
        public static void LoadLevel(string pName)
        {
            // Root objects are destroyed during this call and the new level is left to
            // LevelLoading handlers, while Unity destroys the old scene and loads the new one in
            // the next frame.
            foreach (GameObject tGo in new List<GameObject>(EngineHost.SceneObjects()))
            {
                if (tGo.mTransform.mParent == null && !tGo.mKeepOnLoad) EngineHost.DestroyNow(tGo);
            }
            EngineHost.RaiseLevelLoading(pName);
        }
        /// <summary>
        /// The URL is only stored in EngineHost.LastOpenedUrl here, whereas Unity hands it to the
        /// system to open.
        /// </summary>
        public static void OpenURL(string pUrl) { EngineHost.LastOpenedUrl = pUrl; }
        /// No renderer: writes an opaque black PNG of the screen size (a relative name goes to persistentDataPath).
        public static void CaptureScreenshot(string pFileName)
        {
            byte[] tPixels = new byte[Screen.width * Screen.height * 4];
            for (int tI = 3; tI < tPixels.Length; tI += 4) tPixels[tI] = 255;
            string tPath = Path.Combine(persistentDataPath, pFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(tPath));
            using (FileStream tFile = File.Create(tPath))
            {
                new StbImageWriteSharp.ImageWriter().WritePng(tPixels, Screen.width, Screen.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, tFile);
            }
        }
    }

    public static class Screen
    {
        public static int width { get { return EngineHost.sScreenWidth; } }
        public static int height { get { return EngineHost.sScreenHeight; } }
    }

    /// A key pressed with EngineHost.PressKey is up during the next frame.
    public static class Input
    {
        public static bool GetKeyUp(KeyCode pKey) { return EngineHost.sKeysThisFrame.Contains(pKey); }
    }

    /// <summary>
    /// Device facts come from the settable EngineHost fields and not from the machine, unlike
    /// Unity's SystemInfo.
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceModel { get { return EngineHost.DeviceModel; } }
        public static string operatingSystem { get { return EngineHost.OperatingSystem; } }
        public static int systemMemorySize { get { return EngineHost.SystemMemorySize; } }
    }

    public struct Ray
    {
        private Vector3 mDirection;
        public Ray(Vector3 pOrigin, Vector3 pDirection) { origin = pOrigin; mDirection = pDirection.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get { return mDirection; } }
    }

    public struct RaycastHit
    {
        public Vector2 textureCoord { get; set; }
    }

    /// Projection from the camera's transform (its forward is +z) and the Screen size; screen z is the distance in front.
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// The first enabled camera on an active scene object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject tGo in EngineHost.SceneObjects())
                {
                    Camera tCam = tGo.CompareTag("MainCamera") && tGo.activeInHierarchy ? tGo.GetComponent<Camera>() : null;
                    if (tCam != null && tCam.enabled) return tCam;
                }
                return null;
            }
        }

        private float HalfHeight(float pDepth) { return orthographic ? orthographicSize : pDepth * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 ScreenToWorldPoint(Vector3 pScreen)
        {
            float tH = HalfHeight(pScreen.z);
            Vector3 tLocal = new Vector3((pScreen.x / Screen.width * 2f - 1f) * tH * aspect, (pScreen.y / Screen.height * 2f - 1f) * tH, pScreen.z);
            return transform.position + transform.rotation * tLocal;
        }
        public Vector3 WorldToScreenPoint(Vector3 pWorld)
        {
            Vector3 tL = Quaternion.Inverse(transform.rotation) * (pWorld - transform.position);
            float tH = HalfHeight(tL.z);
            if (Math.Abs(tH) < 1e-12f) tH = 1e-12f;
            return new Vector3((tL.x / (tH * aspect) + 1f) * 0.5f * Screen.width, (tL.y / tH + 1f) * 0.5f * Screen.height, tL.z);
        }
        public Ray ScreenPointToRay(Vector3 pScreen)
        {
            Vector3 tNear = ScreenToWorldPoint(new Vector3(pScreen.x, pScreen.y, nearClipPlane));
            return new Ray(tNear, orthographic ? transform.forward : tNear - transform.position);
        }
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
    }

    /// Art clips are not loaded: the host makes clips with a name, a length and events.
    public sealed class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> mEvents = new List<AnimationEvent>();

        public float length { get; set; }
        public void AddEvent(AnimationEvent pEvent) { mEvents.Add(pEvent); mEvents.Sort((pA, pB) => pA.time.CompareTo(pB.time)); }
    }

    [Serializable]
    public sealed class AnimationState
    {
        internal AnimationClip mClip;
        internal bool mPlaying;

        public string name { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get { return mClip == null ? 0f : mClip.length; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
    }

    /// Legacy animation: playing states advance on scaled time times their speed; clip events are sent with SendMessage
    /// as playback passes their time; clips that do not loop stop at their end.
    public sealed class Animation : Behaviour
    {
        private List<AnimationState> mStates = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string pName] { get { return mStates.Find(pS => pS.name == pName); } }
        public AnimationClip GetClip(string pName) { AnimationState tS = this[pName]; return tS == null ? null : tS.mClip; }
        public void AddClip(AnimationClip pClip, string pName)
        {
            mStates.RemoveAll(pS => pS.name == pName);
            mStates.Add(new AnimationState { name = pName, mClip = pClip });
        }

        public bool isPlaying { get { return mStates.Exists(pS => pS.mPlaying); } }
        public bool IsPlaying(string pName) { AnimationState tS = this[pName]; return tS != null && tS.mPlaying; }
        public bool Play()
        {
            if (clip == null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name);
        }
        public bool Play(string pName)
        {
            AnimationState tS = this[pName];
            if (tS == null)
            {
                Debug.LogWarning("The animation state " + pName + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState tO in mStates) if (tO != tS) { tO.mPlaying = false; tO.time = 0f; }
            tS.mPlaying = true;
            if (tS.time == 0f) FireEvents(tS, -1f, 0f);
            return true;
        }
        public void Stop() { foreach (AnimationState tS in mStates) { tS.mPlaying = false; tS.time = 0f; } }

        internal override void EngineEnable() { EngineStart(); }
        internal override void EngineStart() { if (playAutomatically && clip != null && !isPlaying) Play(); }

        internal override void EngineFrame(int pPhase)
        {
            if (pPhase != 1) return;
            foreach (AnimationState tS in mStates.ToArray())
            {
                if (!tS.mPlaying || mDestroyed) continue;
                float tLength = tS.length, tFrom = tS.time, tTo = tFrom + Time.deltaTime * tS.speed;
                if (wrapMode == WrapMode.Loop && tLength > 0f)
                {
                    for (; tTo > tLength && tS.mPlaying; tFrom = -1f, tTo -= tLength) FireEvents(tS, tFrom, tLength);
                    tS.time = tTo;
                    FireEvents(tS, tFrom, tTo);
                    continue;
                }
                tS.time = Math.Min(tTo, tLength);
                FireEvents(tS, tFrom, tS.time);
                if (tTo >= tLength && tS.mPlaying) { tS.mPlaying = false; tS.time = 0f; }
            }
        }

        /// Sends the events with pFrom < time <= pTo.
        private void FireEvents(AnimationState pState, float pFrom, float pTo)
        {
            if (pState.mClip == null) return;
            foreach (AnimationEvent tE in pState.mClip.mEvents.ToArray())
            {
                if (tE.time > pFrom && tE.time <= pTo) EngineHost.Send(gameObject, tE.functionName, null, SendMessageOptions.RequireReceiver, tE);
            }
        }

        internal override void AfterCopy()
        {
            mStates = mStates.ConvertAll(pS => new AnimationState { name = pS.name, mClip = pS.mClip, speed = pS.speed });
        }
    }

    /// isPlaying while the clip's length has not passed (scaled time); a looping clip stays playing.
    public sealed class AudioSource : Behaviour
    {
        private bool mPlaying, mPaused;
        private float mStart, mPausedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get { return mPlaying && !mPaused && clip != null && (loop || Time.time - mStart < clip.length); } }

        public void Play() { mPlaying = clip != null; mPaused = false; mStart = Time.time; }
        public void Stop() { mPlaying = mPaused = false; }
        public void Pause() { if (isPlaying) { mPaused = true; mPausedAt = Time.time; } }
        public void UnPause() { if (mPaused) { mPaused = false; mStart += Time.time - mPausedAt; } }
        /// <summary>
        /// Empty body here: no clip is played and isPlaying does not change, whereas Unity plays
        /// pClip once on this source.
        /// </summary>
        public void PlayOneShot(AudioClip pClip) { }

        internal override void EngineAwake() { if (playOnAwake && enabled) Play(); }
        internal override void AfterCopy() { mPlaying = mPaused = false; }
    }

    /// <summary>
    /// Play and Stop do nothing here, whereas in Unity they start and stop the system's particle
    /// emission.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        /// Ray-triangle hits against sharedMesh in world space; the nearest, with uv from barycentric weights.
        public bool Raycast(Ray pRay, out RaycastHit pHit, float pMaxDistance)
        {
            pHit = new RaycastHit();
            if (!enabled || sharedMesh == null) return false;
            Vector3[] tV = Array.ConvertAll(sharedMesh.vertices, transform.TransformPoint);
            Vector2[] tUv = sharedMesh.uv;
            int[] tTris = sharedMesh.triangles;
            bool tFound = false;
            for (int tI = 0; tI + 2 < tTris.Length; tI += 3)
            {
                Vector3 tA = tV[tTris[tI]], tE1 = tV[tTris[tI + 1]] - tA, tE2 = tV[tTris[tI + 2]] - tA, tP = Vector3.Cross(pRay.direction, tE2);
                float tDet = Vector3.Dot(tE1, tP);
                if (Math.Abs(tDet) < 1e-12f) continue;
                Vector3 tS = pRay.origin - tA, tQ = Vector3.Cross(tS, tE1);
                float tU = Vector3.Dot(tS, tP) / tDet, tW = Vector3.Dot(pRay.direction, tQ) / tDet, tT = Vector3.Dot(tE2, tQ) / tDet;
                if (tU < 0f || tW < 0f || tU + tW > 1f || tT < 0f || tT > pMaxDistance) continue;
                pMaxDistance = tT;
                tFound = true;
                Vector2 tTex = tUv.Length != tV.Length ? Vector2.zero : tUv[tTris[tI]] * (1f - tU - tW) + tUv[tTris[tI + 1]] * tU + tUv[tTris[tI + 2]] * tW;
                pHit = new RaycastHit { textureCoord = tTex };
            }
            return tFound;
        }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle pOther) { alignment = pOther.alignment; fontSize = pOther.fontSize; }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    /// No renderer: what OnGUI draws is recorded in EngineHost.GuiLabels / GuiTextures (cleared before each OnGUI pass).
    public static class GUI
    {
        private static GUISkin sSkin;
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get { return sSkin ?? (sSkin = new GUISkin()); } }
        /// <summary>
        /// Only pText is kept. pRect and pStyle are ignored and nothing is drawn, unlike Unity's
        /// GUI.Label.
        /// </summary>
        public static void Label(Rect pRect, string pText, GUIStyle pStyle) { EngineHost.GuiLabels.Add(pText); }
        public static void DrawTexture(Rect pRect, Texture pTexture) { EngineHost.GuiTextures.Add(pTexture); }
    }

    public static class Handheld
    {
        /// <summary>
        /// The style is ignored here, whereas Unity uses it to choose the indicator that
        /// StartActivityIndicator shows.
        /// </summary>
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle pStyle) { }
        public static void StartActivityIndicator() { EngineHost.ActivityIndicatorShowing = true; }
        public static void StopActivityIndicator() { EngineHost.ActivityIndicatorShowing = false; }
    }

    public struct WebCamDevice
    {
        public string name { get; }
        public bool isFrontFacing { get; }
    }

    public sealed class WebCamTexture : Texture
    {
        /// <summary>
        /// Returns a new empty array on each call, whereas Unity lists the cameras attached to the
        /// device.
        /// </summary>
        public static WebCamDevice[] devices { get { return new WebCamDevice[0]; } }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string pMenuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type pType) { m_Type0 = pType; }
    }

    /// The host's side of the engine: reset, settings, resources, assets, keys (the frame loop is in Core.cs).
    public static partial class EngineHost
    {
        internal static int sScreenWidth = 1280, sScreenHeight = 720;
        internal static readonly HashSet<KeyCode> sKeysThisFrame = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sKeysPending = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, Object> sResources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// One folder per user, kept between starts.
        public static string PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin");
        public static bool Quiet;
        public static string DeviceModel = "Generic Android Phone";
        public static string OperatingSystem = "Android OS 4.4.2 / API-19";
        public static int SystemMemorySize = 2048;
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static SystemLanguage SystemLanguage = SystemLanguage.English;
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string LastOpenedUrl;
        public static bool ActivityIndicatorShowing;
        public static readonly List<string> GuiLabels = new List<string>();
        public static readonly List<Texture> GuiTextures = new List<Texture>();
        public static event Action<string> LevelLoading;

        /// Forgets every object, asset, coroutine, registered resource and LevelLoading handler; time back to 0;
        /// the settings above are kept.
        public static void Reset(string pAssetsPath)
        {
            foreach (GameObject tGo in sObjects) { tGo.mDestroyed = true; tGo.mComponents.ForEach(pC => pC.mDestroyed = true); }
            foreach (Object tO in sResources.Values) tO.mDestroyed = true;
            sCoroutines.ForEach(pC => pC.mDone = true);
            Resources.ForgetAll();
            sObjects.Clear(); sComponents.Clear(); sCoroutines.Clear(); sPendingDestroy.Clear(); sResources.Clear();
            sKeysPending.Clear(); sKeysThisFrame.Clear(); GuiLabels.Clear(); GuiTextures.Clear();
            sFrameSerial = 0;
            sEndOfFrameDone = true;
            LevelLoading = null;
            LastOpenedUrl = null;
            ActivityIndicatorShowing = false;
            Time.Reset();
            Application.sDataPath = pAssetsPath.TrimEnd('/', '\\');
            PlayerPrefs.Load();
        }

        public static void SetScreen(int pWidth, int pHeight) { sScreenWidth = pWidth; sScreenHeight = pHeight; }

        /// Input.GetKeyUp(pKey) is true during the next Frame only.
        public static void PressKey(KeyCode pKey) { sKeysPending.Add(pKey); }

        /// The app goes to (true) or comes back from (false) the background: OnApplicationPause to every scene object.
        public static void Pause(bool pPaused)
        {
            foreach (GameObject tGo in SceneObjects()) Send(tGo, "OnApplicationPause", pPaused, SendMessageOptions.DontRequireReceiver);
        }

        internal static void BeginInputFrame()
        {
            sKeysThisFrame.Clear();
            sKeysThisFrame.UnionWith(sKeysPending);
            sKeysPending.Clear();
        }

        /// Resources.Load(pPath) returns pAsset (checked before files). A GameObject becomes an asset.
        public static void RegisterResource(string pPath, Object pAsset)
        {
            if (pAsset is GameObject) ((GameObject)pAsset).mAssetRoot = true;
            sResources[pPath] = pAsset;
        }

        /// A prefab: not in the scene, no lifecycle calls, survives LoadLevel; Instantiate makes live copies.
        public static GameObject NewAsset(string pName) { return new GameObject(pName) { mAssetRoot = true }; }

        internal static void RaiseLevelLoading(string pName) { if (LevelLoading != null) LevelLoading(pName); }
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// An agent with no members and no movement, unlike Unity's NavMeshAgent.
    /// </summary>
    public class NavMeshAgent : Behaviour { }
}
