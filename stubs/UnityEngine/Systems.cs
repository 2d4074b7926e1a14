// Stand-in for the Unity engine's UnityEngine API: Time, Debug, PlayerPrefs, Application, Screen, Input, SystemInfo,
// Camera, Animation, AudioSource, ParticleSystem, colliders, GUI, Handheld, WebCamTexture, attributes, NavMeshAgent
// (no renderer; the host drives frames through EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Home = 278, Menu = 319 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public static class Time
    {
        private static double sTime, sUnscaledTime;
        internal static int sFrameCount;
        private static float sTimeScale = 1f;

        public static float time { get { return (float)sTime; } }
        public static float timeSinceLevelLoad { get { return (float)sTime; } }
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledTime { get { return (float)sUnscaledTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)sUnscaledTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get { return sFrameCount; } }
        public static float timeScale { get { return sTimeScale; } set { sTimeScale = Math.Max(0f, value); } }

        internal static void Advance(float pDelta)
        {
            unscaledDeltaTime = pDelta;
            deltaTime = pDelta * sTimeScale;
            sTime += deltaTime;
            sUnscaledTime += pDelta;
        }

        internal static void Reset()
        {
            sTime = sUnscaledTime = 0;
            sFrameCount = 0;
            sTimeScale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object pMessage) { Write(LogType.Log, pMessage); }
        public static void Log(object pMessage, Object pContext) { Write(LogType.Log, pMessage); }
        public static void LogFormat(string pFormat, params object[] pArgs) { Write(LogType.Log, string.Format(pFormat, pArgs)); }
        public static void LogWarning(object pMessage) { Write(LogType.Warning, pMessage); }
        public static void LogWarning(object pMessage, Object pContext) { Write(LogType.Warning, pMessage); }
        public static void LogWarningFormat(string pFormat, params object[] pArgs) { Write(LogType.Warning, string.Format(pFormat, pArgs)); }
        public static void LogError(object pMessage) { Write(LogType.Error, pMessage); }
        public static void LogError(object pMessage, Object pContext) { Write(LogType.Error, pMessage); }
        public static void LogErrorFormat(string pFormat, params object[] pArgs) { Write(LogType.Error, string.Format(pFormat, pArgs)); }
        public static void LogException(Exception pException)
        {
            EngineHost.LastException = pException;
            Write(LogType.Exception, pException);
        }
        public static void LogException(Exception pException, Object pContext) { LogException(pException); }
        public static void DrawLine(Vector3 pStart, Vector3 pEnd) { }
        public static void DrawLine(Vector3 pStart, Vector3 pEnd, Color pColor) { }
        public static void DrawRay(Vector3 pStart, Vector3 pDir) { }
        public static void Break() { }

        private static void Write(LogType pType, object pMessage)
        {
            string tText = pMessage == null ? "Null" : pMessage.ToString();
            if (pType != LogType.Log || !EngineHost.Quiet)
            {
                string tLine = (pType == LogType.Log ? "" : pType + ": ") + tText;
                if (pType == LogType.Log) Console.WriteLine(tLine); else Console.Error.WriteLine(tLine);
            }
            Application.RaiseLog(tText, pType);
        }
    }

    /// Kept in PlayerPrefs.txt in Application.persistentDataPath, written on every change.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> sValues = new Dictionary<string, object>();
        private static bool sLoaded;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Load()
        {
            sValues.Clear();
            sLoaded = true;
            if (!File.Exists(FilePath)) return;
            foreach (string tLine in File.ReadAllLines(FilePath))
            {
                string[] tParts = tLine.Split('\t');
                if (tParts.Length != 3) continue;
                string tKey = Unescape(tParts[1]), tValue = Unescape(tParts[2]);
                if (tParts[0] == "i") sValues[tKey] = int.Parse(tValue, CultureInfo.InvariantCulture);
                else if (tParts[0] == "f") sValues[tKey] = float.Parse(tValue, CultureInfo.InvariantCulture);
                else sValues[tKey] = tValue;
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            StringBuilder tSb = new StringBuilder();
            foreach (KeyValuePair<string, object> tKv in sValues)
            {
                string tType = tKv.Value is int ? "i" : tKv.Value is float ? "f" : "s";
                string tValue = tKv.Value is float ? ((float)tKv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(tKv.Value, CultureInfo.InvariantCulture);
                tSb.Append(tType).Append('\t').Append(Escape(tKv.Key)).Append('\t').Append(Escape(tValue)).Append('\n');
            }
            File.WriteAllText(FilePath, tSb.ToString());
        }

        private static string Escape(string pS) { return pS.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        private static string Unescape(string pS)
        {
            StringBuilder tSb = new StringBuilder();
            for (int tI = 0; tI < pS.Length; tI++)
            {
                char tC = pS[tI];
                if (tC == '\\' && tI + 1 < pS.Length)
                {
                    char tN = pS[++tI];
                    tSb.Append(tN == 't' ? '\t' : tN == 'n' ? '\n' : tN == 'r' ? '\r' : tN);
                }
                else tSb.Append(tC);
            }
            return tSb.ToString();
        }

        private static T Get<T>(string pKey, T pDefault)
        {
            if (!sLoaded) Load();
            object tV;
            return sValues.TryGetValue(pKey, out tV) && tV is T ? (T)tV : pDefault;
        }
        private static void Set(string pKey, object pValue)
        {
            if (!sLoaded) Load();
            sValues[pKey] = pValue;
            Save();
        }

        public static int GetInt(string pKey) { return Get(pKey, 0); }
        public static int GetInt(string pKey, int pDefault) { return Get(pKey, pDefault); }
        public static float GetFloat(string pKey) { return Get(pKey, 0f); }
        public static float GetFloat(string pKey, float pDefault) { return Get(pKey, pDefault); }
        public static string GetString(string pKey) { return Get(pKey, ""); }
        public static string GetString(string pKey, string pDefault) { return Get(pKey, pDefault); }
        public static void SetInt(string pKey, int pValue) { Set(pKey, pValue); }
        public static void SetFloat(string pKey, float pValue) { Set(pKey, pValue); }
        public static void SetString(string pKey, string pValue) { Set(pKey, pValue ?? ""); }
        public static bool HasKey(string pKey) { if (!sLoaded) Load(); return sValues.ContainsKey(pKey); }
        public static void DeleteKey(string pKey) { if (!sLoaded) Load(); if (sValues.Remove(pKey)) Save(); }
        public static void DeleteAll() { sValues.Clear(); sLoaded = true; Save(); }
    }

    public static class Application
    {
        public delegate void LogCallback(string pCondition, string pStackTrace, LogType pType);
        public static event LogCallback logMessageReceived;
        internal static string sDataPath = Path.GetFullPath("Assets");
        private static readonly List<string> sLevels = new List<string>();

        public static string dataPath { get { return sDataPath; } }
        public static string streamingAssetsPath { get { return sDataPath + "/StreamingAssets"; } }
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
        public static string temporaryCachePath { get { return Path.Combine(EngineHost.PersistentDataPath, "cache"); } }
        public static RuntimePlatform platform { get { return EngineHost.Platform; } }
        public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }
        public static NetworkReachability internetReachability { get { return EngineHost.InternetReachability; } }
        public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static bool isPlaying { get { return true; } }
        public static bool isLoadingLevel { get { return false; } }
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; }
        public static string version { get; set; } = "1.0";
        public static string bundleIdentifier { get; set; } = "com.example.game";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        internal static void RaiseLog(string pText, LogType pType)
        {
            if (logMessageReceived != null) logMessageReceived(pText, "", pType);
        }

        /// Drops every scene object not kept with DontDestroyOnLoad, then lets the host build the level.
        public static void LoadLevel(string pName)
        {
            foreach (GameObject tGo in new List<GameObject>(EngineHost.SceneObjects()))
            {
                if (tGo.mTransform.mParent == null && !tGo.mKeepOnLoad) EngineHost.DestroyNow(tGo);
            }
            if (!sLevels.Contains(pName)) sLevels.Add(pName);
            loadedLevelName = pName;
            loadedLevel = sLevels.IndexOf(pName);
            EngineHost.RaiseLevelLoading(pName);
            foreach (Component tC in EngineHost.sComponents.ToArray())
            {
                MonoBehaviour tB = tC as MonoBehaviour;
                if (tB != null && tB.mOnEnabled && !tB.mDestroyed && tB.Methods.OnLevelWasLoaded != null) tB.Call(tB.Methods.OnLevelWasLoaded, loadedLevel);
            }
        }
        public static void LoadLevel(int pIndex) { LoadLevel(pIndex < sLevels.Count ? sLevels[pIndex] : pIndex.ToString()); }
        public static AsyncOperation LoadLevelAsync(string pName) { LoadLevel(pName); return new AsyncOperation(); }
        public static void OpenURL(string pUrl) { EngineHost.LastOpenedUrl = pUrl; }
        public static void Quit() { EngineHost.QuitRequested = true; }
        /// No renderer: writes a blank opaque PNG of the screen size (relative names go to persistentDataPath).
        public static void CaptureScreenshot(string pFileName)
        {
            Texture2D tTex = new Texture2D(Screen.width, Screen.height);
            tTex.Fill(Color.black);
            string tPath = Path.IsPathRooted(pFileName) ? pFileName : Path.Combine(persistentDataPath, pFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(tPath));
            File.WriteAllBytes(tPath, tTex.EncodeToPNG());
        }
    }

    public static class Screen
    {
        public static int width { get { return EngineHost.sScreenWidth; } }
        public static int height { get { return EngineHost.sScreenHeight; } }
        public static float dpi { get; set; } = 320f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool fullScreen { get; set; } = true;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode pKey) { return EngineHost.sKeysThisFrame.Contains(pKey); }
        public static bool GetKeyDown(KeyCode pKey) { return EngineHost.sKeysThisFrame.Contains(pKey); }
        public static bool GetKey(KeyCode pKey) { return EngineHost.sKeysThisFrame.Contains(pKey); }
        public static Vector3 mousePosition { get { return EngineHost.MousePosition; } }
        public static bool GetMouseButton(int pButton) { return EngineHost.sMouseNow[pButton]; }
        public static bool GetMouseButtonDown(int pButton) { return EngineHost.sMouseNow[pButton] && !EngineHost.sMouseBefore[pButton]; }
        public static bool GetMouseButtonUp(int pButton) { return !EngineHost.sMouseNow[pButton] && EngineHost.sMouseBefore[pButton]; }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int pIndex) { throw new ArgumentOutOfRangeException("pIndex"); }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static bool anyKeyDown { get { return EngineHost.sKeysThisFrame.Count > 0; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return EngineHost.DeviceModel; } }
        public static string operatingSystem { get { return EngineHost.OperatingSystem; } }
        public static string deviceName { get { return EngineHost.DeviceModel; } }
        public static string deviceUniqueIdentifier { get { return "0123456789abcdef"; } }
        public static DeviceType deviceType { get { return Application.isMobilePlatform ? DeviceType.Handheld : DeviceType.Desktop; } }
        public static int systemMemorySize { get { return 2048; } }
        public static int graphicsMemorySize { get { return 512; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }

    public struct Ray
    {
        private Vector3 mOrigin, mDirection;
        public Ray(Vector3 pOrigin, Vector3 pDirection) { mOrigin = pOrigin; mDirection = pDirection.normalized; }
        public Vector3 origin { get { return mOrigin; } set { mOrigin = value; } }
        public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }
        public Vector3 GetPoint(float pDistance) { return mOrigin + mDirection * pDistance; }
        public override string ToString() { return "Origin: " + mOrigin + ", Dir: " + mDirection; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Vector2 textureCoord { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        public int triangleIndex { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect { get { Rect tR = rect; return new Rect(tR.x * Screen.width, tR.y * Screen.height, tR.width * Screen.width, tR.height * Screen.height); } }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }
        public float aspect { get { return pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } }

        /// First enabled camera on an active scene object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject tGo in EngineHost.SceneObjects())
                {
                    if (tGo.tag != "MainCamera" || !tGo.activeInHierarchy) continue;
                    Camera tCam = tGo.GetComponent<Camera>();
                    if (tCam != null && tCam.enabled) return tCam;
                }
                return null;
            }
        }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras
        {
            get { return Array.FindAll(FindObjectsOfType<Camera>(), pC => pC.enabled); }
        }

        /// Viewport (0..1) and depth along the camera's forward axis to a point in camera space.
        private Vector3 ViewportToLocal(Vector3 pV)
        {
            float tHalfH = orthographic ? orthographicSize : pV.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3((pV.x * 2f - 1f) * tHalfH * aspect, (pV.y * 2f - 1f) * tHalfH, pV.z);
        }
        private Vector3 LocalToViewport(Vector3 pL)
        {
            float tHalfH = orthographic ? orthographicSize : pL.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (Math.Abs(tHalfH) < 1e-12f) tHalfH = 1e-12f;
            return new Vector3((pL.x / (tHalfH * aspect) + 1f) * 0.5f, (pL.y / tHalfH + 1f) * 0.5f, pL.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 pV) { return transform.position + transform.rotation * ViewportToLocal(pV); }
        public Vector3 WorldToViewportPoint(Vector3 pP) { return LocalToViewport(Quaternion.Inverse(transform.rotation) * (pP - transform.position)); }
        public Vector3 ScreenToViewportPoint(Vector3 pS)
        {
            Rect tR = pixelRect;
            return new Vector3((pS.x - tR.x) / tR.width, (pS.y - tR.y) / tR.height, pS.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 pV)
        {
            Rect tR = pixelRect;
            return new Vector3(tR.x + pV.x * tR.width, tR.y + pV.y * tR.height, pV.z);
        }
        /// pScreen.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 pScreen) { return ViewportToWorldPoint(ScreenToViewportPoint(pScreen)); }
        public Vector3 WorldToScreenPoint(Vector3 pWorld) { return ViewportToScreenPoint(WorldToViewportPoint(pWorld)); }
        public Ray ViewportPointToRay(Vector3 pV) { return ScreenPointToRay(ViewportToScreenPoint(pV)); }
        public Ray ScreenPointToRay(Vector3 pScreen)
        {
            Vector3 tNear = ScreenToWorldPoint(new Vector3(pScreen.x, pScreen.y, nearClipPlane));
            if (orthographic) return new Ray(tNear, transform.forward);
            return new Ray(tNear, tNear - transform.position);
        }
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public AnimationState animationState { get; internal set; }
    }

    /// Art clips are not loaded: the host builds clips with a length (and events).
    public sealed class AnimationClip : Object
    {
        private readonly List<AnimationEvent> mEvents = new List<AnimationEvent>();

        public AnimationClip() { }
        public AnimationClip(string pName, float pLength) { mName = pName; length = pLength; }

        public float length { get; set; }
        public float frameRate { get; set; } = 30f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public AnimationEvent[] events
        {
            get { return mEvents.ToArray(); }
            set { mEvents.Clear(); if (value != null) mEvents.AddRange(value); mEvents.Sort((pA, pB) => pA.time.CompareTo(pB.time)); }
        }
        public void AddEvent(AnimationEvent pEvent) { mEvents.Add(pEvent); mEvents.Sort((pA, pB) => pA.time.CompareTo(pB.time)); }
        internal List<AnimationEvent> EventList { get { return mEvents; } }
    }

    [Serializable]
    public sealed class AnimationState
    {
        internal Animation mOwner;
        internal string mName;
        internal AnimationClip mClip;
        internal bool mPlaying;

        public string name { get { return mName; } set { mName = value; } }
        public AnimationClip clip { get { return mClip; } }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool enabled { get { return mPlaying; } set { mPlaying = value; } }
        public float length { get { return mClip == null ? 0f : mClip.length; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }
    }

    /// Legacy animation player: states advance on scaled time times their speed; clip events are sent with SendMessage
    /// when playback passes their time; non-looping clips stop at their end.
    public sealed class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> mStates = new List<AnimationState>();
        private List<string> mQueue = new List<string>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }

        public AnimationState this[string pName] { get { return mStates.Find(pS => pS.mName == pName); } }
        public IEnumerator GetEnumerator() { return mStates.ToArray().GetEnumerator(); }
        public int GetClipCount() { return mStates.Count; }

        public void AddClip(AnimationClip pClip, string pName)
        {
            AnimationState tOld = this[pName];
            if (tOld != null) mStates.Remove(tOld);
            mStates.Add(new AnimationState { mOwner = this, mName = pName, mClip = pClip, wrapMode = pClip.wrapMode != WrapMode.Default ? pClip.wrapMode : wrapMode });
        }
        public void RemoveClip(string pName) { mStates.RemoveAll(pS => pS.mName == pName); }
        public void RemoveClip(AnimationClip pClip) { mStates.RemoveAll(pS => pS.mClip == pClip); }
        public AnimationClip GetClip(string pName) { AnimationState tS = this[pName]; return tS == null ? null : tS.mClip; }

        public bool isPlaying { get { return mStates.Exists(pS => pS.mPlaying); } }
        public bool IsPlaying(string pName) { AnimationState tS = this[pName]; return tS != null && tS.mPlaying; }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode pMode)
        {
            if (clip == null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name, pMode);
        }
        public bool Play(string pName) { return Play(pName, PlayMode.StopSameLayer); }
        public bool Play(string pName, PlayMode pMode)
        {
            AnimationState tS = this[pName];
            if (tS == null)
            {
                Debug.LogWarning("The animation state " + pName + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState tO in mStates) if (tO != tS) { tO.mPlaying = false; tO.time = 0f; }
            if (!tS.mPlaying) tS.time = 0f;
            tS.mPlaying = true;
            mQueue.Clear();
            if (tS.time == 0f) FireEvents(tS, -1f, 0f);
            return true;
        }
        public void CrossFade(string pName) { Play(pName); }
        public void CrossFade(string pName, float pFadeLength) { Play(pName); }
        public void CrossFade(string pName, float pFadeLength, PlayMode pMode) { Play(pName, pMode); }
        public void Blend(string pName, float pTargetWeight = 1f, float pFadeLength = 0.3f) { Play(pName); }
        public AnimationState PlayQueued(string pName) { return PlayQueued(pName, QueueMode.CompleteOthers); }
        public AnimationState PlayQueued(string pName, QueueMode pMode)
        {
            if (pMode == QueueMode.PlayNow || !isPlaying) Play(pName);
            else mQueue.Add(pName);
            return this[pName];
        }
        public AnimationState CrossFadeQueued(string pName) { return PlayQueued(pName); }
        public AnimationState CrossFadeQueued(string pName, float pFadeLength, QueueMode pMode = QueueMode.CompleteOthers) { return PlayQueued(pName, pMode); }
        public void Stop() { foreach (AnimationState tS in mStates) { tS.mPlaying = false; tS.time = 0f; } mQueue.Clear(); }
        public void Stop(string pName) { AnimationState tS = this[pName]; if (tS != null) { tS.mPlaying = false; tS.time = 0f; } }
        public void Rewind() { foreach (AnimationState tS in mStates) tS.time = 0f; }
        public void Rewind(string pName) { AnimationState tS = this[pName]; if (tS != null) tS.time = 0f; }
        public void Sample() { }

        internal override void EngineEnable() { EngineStart(); }
        internal override void EngineStart()
        {
            if (playAutomatically && clip != null && !isPlaying) Play();
        }

        internal override void EngineFrame(int pPhase)
        {
            if (pPhase != 1) return;
            foreach (AnimationState tS in mStates.ToArray())
            {
                if (!tS.mPlaying || mDestroyed) continue;
                float tLength = tS.length, tFrom = tS.time, tTo = tFrom + Time.deltaTime * tS.speed;
                WrapMode tWrap = tS.wrapMode != WrapMode.Default ? tS.wrapMode : wrapMode;
                bool tLoop = tWrap == WrapMode.Loop || tWrap == WrapMode.PingPong;
                if (tLoop && tLength > 0f)
                {
                    while (tTo > tLength && tS.mPlaying)
                    {
                        FireEvents(tS, tFrom, tLength);
                        tFrom = 0f;
                        tTo -= tLength;
                        FireEvents(tS, -1f, 0f);
                    }
                    tS.time = tTo;
                    FireEvents(tS, tFrom, tTo);
                }
                else
                {
                    tS.time = Math.Min(tTo, tLength);
                    FireEvents(tS, tFrom, tS.time);
                    if (tTo >= tLength && tWrap != WrapMode.ClampForever && tS.mPlaying)
                    {
                        tS.mPlaying = false;
                        tS.time = 0f;
                        if (mQueue.Count > 0) { string tNext = mQueue[0]; mQueue.RemoveAt(0); Play(tNext); }
                    }
                }
            }
        }

        /// Events with pFrom < time <= pTo.
        private void FireEvents(AnimationState pState, float pFrom, float pTo)
        {
            if (pState.mClip == null) return;
            foreach (AnimationEvent tE in pState.mClip.EventList.ToArray())
            {
                if (tE.time <= pFrom || tE.time > pTo || string.IsNullOrEmpty(tE.functionName)) continue;
                tE.animationState = pState;
                EngineHost.SendEvent(gameObject, tE);
            }
        }

        internal override void AfterCopy()
        {
            List<AnimationState> tStates = mStates;
            mStates = new List<AnimationState>();
            foreach (AnimationState tS in tStates)
            {
                mStates.Add(new AnimationState { mOwner = this, mName = tS.mName, mClip = tS.mClip, wrapMode = tS.wrapMode, speed = tS.speed });
            }
            mQueue = new List<string>();
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool mPlaying, mPaused;
        private double mStart;
        private float mPausedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        /// The last clip given to PlayOneShot.
        public AudioClip lastOneShot { get; private set; }

        /// True while the clip's length at its pitch has not passed (scaled time); a looping clip stays playing.
        public bool isPlaying
        {
            get
            {
                if (!mPlaying || mPaused || clip == null) return false;
                if (loop) return true;
                return Elapsed < clip.length;
            }
        }
        private float Elapsed { get { return (float)((Time.time - mStart) * Math.Abs(pitch)); } }
        public float time
        {
            get { return !mPlaying || clip == null ? 0f : mPaused ? mPausedAt : loop && clip.length > 0f ? Elapsed % clip.length : Math.Min(Elapsed, clip.length); }
            set { mStart = Time.time - value / Math.Max(Math.Abs(pitch), 1e-6f); }
        }

        public void Play() { mPlaying = clip != null; mPaused = false; mStart = Time.time; }
        public void Play(ulong pDelay) { Play(); }
        public void Stop() { mPlaying = false; mPaused = false; }
        public void Pause() { if (mPlaying && !mPaused) { mPausedAt = time; mPaused = true; } }
        public void UnPause() { if (mPaused) { mPaused = false; time = mPausedAt; } }
        public void PlayOneShot(AudioClip pClip) { PlayOneShot(pClip, 1f); }
        public void PlayOneShot(AudioClip pClip, float pVolumeScale) { lastOneShot = pClip; }

        internal override void EngineAwake() { if (playOnAwake && clip != null && enabled) Play(); }
        internal override void AfterCopy() { mPlaying = false; mPaused = false; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// Plays until Stop (or its duration when not looping).
    public sealed class ParticleSystem : Component
    {
        private bool mPlaying, mPaused;
        private float mStart;

        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public bool isPlaying { get { return mPlaying && !mPaused && (loop || Time.time - mStart < duration); } }
        public bool isPaused { get { return mPaused; } }
        public bool isStopped { get { return !isPlaying && !mPaused; } }

        public void Play() { Play(true); }
        public void Play(bool pWithChildren)
        {
            mPlaying = true; mPaused = false; mStart = Time.time;
            if (pWithChildren) foreach (ParticleSystem tP in GetComponentsInChildren<ParticleSystem>()) if (tP != this) tP.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool pWithChildren)
        {
            mPlaying = false; mPaused = false;
            if (pWithChildren) foreach (ParticleSystem tP in GetComponentsInChildren<ParticleSystem>()) if (tP != this) tP.Stop(false);
        }
        public void Pause() { mPaused = mPlaying; }
        public void Clear() { }
        public void Emit(int pCount) { }

        internal override void EngineAwake() { if (playOnAwake) Play(false); }
        internal override void AfterCopy() { mPlaying = false; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public virtual bool Raycast(Ray pRay, out RaycastHit pHit, float pMaxDistance)
        {
            pHit = new RaycastHit();
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }

        /// Slab test in the collider's local space.
        public override bool Raycast(Ray pRay, out RaycastHit pHit, float pMaxDistance)
        {
            pHit = new RaycastHit();
            if (!enabled) return false;
            Vector3 tO = transform.InverseTransformPoint(pRay.origin) - center;
            Vector3 tD = transform.InverseTransformVector(pRay.direction);
            float tScale = tD.magnitude;
            if (tScale < 1e-12f) return false;
            tD /= tScale;
            float tMin = 0f, tMax = float.MaxValue;
            for (int tA = 0; tA < 3; tA++)
            {
                float tHalf = size[tA] * 0.5f;
                if (Math.Abs(tD[tA]) < 1e-12f)
                {
                    if (Math.Abs(tO[tA]) > tHalf) return false;
                    continue;
                }
                float tT1 = (-tHalf - tO[tA]) / tD[tA], tT2 = (tHalf - tO[tA]) / tD[tA];
                tMin = Math.Max(tMin, Math.Min(tT1, tT2));
                tMax = Math.Min(tMax, Math.Max(tT1, tT2));
                if (tMin > tMax) return false;
            }
            Vector3 tWorld = transform.TransformPoint(tO + tD * tMin + center);
            float tDist = Vector3.Distance(pRay.origin, tWorld);
            if (tDist > pMaxDistance) return false;
            pHit = new RaycastHit { point = tWorld, distance = tDist, collider = this };
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        /// Ray-triangle intersection with sharedMesh in world space; nearest hit with uv from barycentric weights.
        public override bool Raycast(Ray pRay, out RaycastHit pHit, float pMaxDistance)
        {
            pHit = new RaycastHit();
            if (!enabled || sharedMesh == null) return false;
            Vector3[] tV = sharedMesh.mVertices;
            Vector2[] tUv = sharedMesh.mUv;
            int[] tTris = sharedMesh.mTriangles;
            Matrix4x4 tM = transform.localToWorldMatrix;
            Vector3[] tW = new Vector3[tV.Length];
            for (int tI = 0; tI < tV.Length; tI++) tW[tI] = tM.MultiplyPoint3x4(tV[tI]);
            bool tFound = false;
            float tBest = pMaxDistance;
            for (int tI = 0; tI + 2 < tTris.Length; tI += 3)
            {
                Vector3 tA = tW[tTris[tI]], tB = tW[tTris[tI + 1]], tC = tW[tTris[tI + 2]];
                Vector3 tE1 = tB - tA, tE2 = tC - tA, tP = Vector3.Cross(pRay.direction, tE2);
                float tDet = Vector3.Dot(tE1, tP);
                if (Math.Abs(tDet) < 1e-12f) continue;
                float tInv = 1f / tDet;
                Vector3 tS = pRay.origin - tA;
                float tU = Vector3.Dot(tS, tP) * tInv;
                if (tU < 0f || tU > 1f) continue;
                Vector3 tQ = Vector3.Cross(tS, tE1);
                float tVv = Vector3.Dot(pRay.direction, tQ) * tInv;
                if (tVv < 0f || tU + tVv > 1f) continue;
                float tT = Vector3.Dot(tE2, tQ) * tInv;
                if (tT < 0f || tT > tBest) continue;
                tBest = tT;
                tFound = true;
                Vector2 tTex = Vector2.zero;
                if (tUv != null && tUv.Length == tV.Length)
                {
                    tTex = tUv[tTris[tI]] * (1f - tU - tVv) + tUv[tTris[tI + 1]] * tU + tUv[tTris[tI + 2]] * tVv;
                }
                pHit = new RaycastHit
                {
                    point = pRay.GetPoint(tT), distance = tT, textureCoord = tTex, collider = this, triangleIndex = tI / 3,
                    barycentricCoordinate = new Vector3(1f - tU - tVv, tU, tVv), normal = Vector3.Cross(tE1, tE2).normalized
                };
            }
            return tFound;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.white;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle pOther)
        {
            if (pOther == null) return;
            name = pOther.name; alignment = pOther.alignment; fontSize = pOther.fontSize; fontStyle = pOther.fontStyle;
            wordWrap = pOther.wordWrap; richText = pOther.richText;
            normal = new GUIStyleState { textColor = pOther.normal.textColor, background = pOther.normal.background };
        }
        public string name { get; set; } = "";
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle label { get; set; } = new GUIStyle { name = "label", wordWrap = true };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };
        public GUIStyle box { get; set; } = new GUIStyle { name = "box", alignment = TextAnchor.UpperCenter };
    }

    /// Immediate-mode GUI with no renderer: what OnGUI draws is recorded in EngineHost.GuiLabels / GuiTextures.
    public static class GUI
    {
        private static GUISkin sSkin;
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        public static GUISkin skin { get { return sSkin ?? (sSkin = new GUISkin()); } set { sSkin = value; } }

        public static void Label(Rect pRect, string pText) { EngineHost.GuiLabels.Add(pText); }
        public static void Label(Rect pRect, string pText, GUIStyle pStyle) { EngineHost.GuiLabels.Add(pText); }
        public static void Box(Rect pRect, string pText) { EngineHost.GuiLabels.Add(pText); }
        public static bool Button(Rect pRect, string pText) { EngineHost.GuiLabels.Add(pText); return false; }
        public static void DrawTexture(Rect pRect, Texture pTexture) { EngineHost.GuiTextures.Add(pTexture); }
        public static void DrawTexture(Rect pRect, Texture pTexture, ScaleMode pMode) { EngineHost.GuiTextures.Add(pTexture); }
        public static void DrawTexture(Rect pRect, Texture pTexture, ScaleMode pMode, bool pAlphaBlend) { EngineHost.GuiTextures.Add(pTexture); }
    }

    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle pStyle) { EngineHost.ActivityIndicatorStyle = pStyle; }
        public static void StartActivityIndicator() { EngineHost.ActivityIndicatorShowing = true; }
        public static void StopActivityIndicator() { EngineHost.ActivityIndicatorShowing = false; }
        public static void Vibrate() { }
    }

    public struct WebCamDevice
    {
        private readonly string mName;
        private readonly bool mFront;
        public WebCamDevice(string pName, bool pIsFrontFacing) { mName = pName; mFront = pIsFrontFacing; }
        public string name { get { return mName; } }
        public bool isFrontFacing { get { return mFront; } }
    }

    public sealed class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices { get { return EngineHost.WebCamDevices.ToArray(); } }
        public WebCamTexture() { }
        public WebCamTexture(string pDeviceName) { deviceName = pDeviceName; }
        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string pMenuName) { componentMenu = pMenuName; }
        public AddComponentMenu(string pMenuName, int pOrder) { componentMenu = pMenuName; }
        public string componentMenu { get; private set; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type pType) { m_Type0 = pType; }
        public RequireComponent(Type pType, Type pType2) { m_Type0 = pType; m_Type1 = pType2; }
        public RequireComponent(Type pType, Type pType2, Type pType3) { m_Type0 = pType; m_Type1 = pType2; m_Type2 = pType3; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string pItemName) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string pTooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string pHeader) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float pMin, float pMax) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float pHeight) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int pLines) { } }

    /// The host's side of the engine: reset, frames, settings, resources, assets, input (see CONTRACTS.md).
    public static partial class EngineHost
    {
        internal static int sScreenWidth = 1280, sScreenHeight = 720;
        internal static readonly HashSet<KeyCode> sKeysThisFrame = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> sKeysPending = new HashSet<KeyCode>();
        internal static readonly bool[] sMouseNow = new bool[3], sMouseBefore = new bool[3];
        private static readonly bool[] sMouseSet = new bool[3];
        internal static readonly Dictionary<string, Object> sResources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
        public static bool Quiet;
        public static string DeviceModel = "Generic Android Phone";
        public static string OperatingSystem = "Android OS 4.4.2 / API-19";
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static SystemLanguage SystemLanguage = SystemLanguage.English;
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string LastOpenedUrl;
        public static bool QuitRequested;
        public static bool ActivityIndicatorShowing;
        public static AndroidActivityIndicatorStyle ActivityIndicatorStyle = AndroidActivityIndicatorStyle.DontShow;
        public static readonly List<string> GuiLabels = new List<string>();
        public static readonly List<Texture> GuiTextures = new List<Texture>();
        public static readonly List<WebCamDevice> WebCamDevices = new List<WebCamDevice>();
        public static Vector3 MousePosition;
        public static event Action<string> LevelLoading;

        /// Forgets every object, asset, coroutine, registered resource and LevelLoading handler; time back to 0.
        public static void Reset(string pAssetsPath)
        {
            foreach (GameObject tGo in sObjects) { tGo.mDestroyed = true; foreach (Component tC in tGo.mComponents) tC.mDestroyed = true; }
            foreach (Coroutine tC in sCoroutines) tC.mDone = true;
            foreach (Object tO in sResources.Values) tO.mDestroyed = true;
            Resources.ForgetAll();
            sObjects.Clear(); sComponents.Clear(); sCoroutines.Clear(); sPendingDestroy.Clear(); sInvokes.Clear(); sResources.Clear();
            sKeysPending.Clear(); sKeysThisFrame.Clear();
            Array.Clear(sMouseNow, 0, 3); Array.Clear(sMouseBefore, 0, 3); Array.Clear(sMouseSet, 0, 3);
            GuiLabels.Clear(); GuiTextures.Clear();
            sFrameSerial = 0; sEndOfFrameDone = true;
            LevelLoading = null; LastOpenedUrl = null; LastException = null; QuitRequested = false; ActivityIndicatorShowing = false;
            Application.loadedLevelName = ""; Application.loadedLevel = 0;
            Time.Reset();
            Application.sDataPath = pAssetsPath.TrimEnd('/', '\\');
            PlayerPrefs.Load();
        }

        public static void SetScreen(int pWidth, int pHeight) { sScreenWidth = pWidth; sScreenHeight = pHeight; }

        /// Input.GetKeyUp/GetKeyDown/GetKey(pKey) are true during the next Frame only.
        public static void PressKey(KeyCode pKey) { sKeysPending.Add(pKey); }
        /// Mouse button state from the next Frame on (GetMouseButtonDown/Up see the change for one frame).
        public static void SetMouseButton(int pButton, bool pDown) { sMouseSet[pButton] = pDown; }

        internal static void BeginInputFrame()
        {
            sKeysThisFrame.Clear();
            sKeysThisFrame.UnionWith(sKeysPending);
            sKeysPending.Clear();
            for (int tI = 0; tI < 3; tI++) { sMouseBefore[tI] = sMouseNow[tI]; sMouseNow[tI] = sMouseSet[tI]; }
        }
        internal static void EndInputFrame() { sKeysThisFrame.Clear(); }

        /// Resources.Load(pPath) returns pAsset (checked before files). A GameObject becomes an asset.
        public static void RegisterResource(string pPath, Object pAsset)
        {
            GameObject tGo = pAsset as GameObject;
            if (tGo != null) tGo.mAssetRoot = true;
            sResources[pPath] = pAsset;
        }

        /// A prefab: not in the scene, no lifecycle calls, survives LoadLevel; Instantiate makes live copies.
        public static GameObject NewAsset(string pName)
        {
            GameObject tGo = new GameObject(pName);
            tGo.mAssetRoot = true;
            return tGo;
        }

        internal static void RaiseLevelLoading(string pName) { if (LevelLoading != null) LevelLoading(pName); }

        /// Calls the event's function on the object's scripts, with the parameter its signature takes.
        internal static void SendEvent(GameObject pGo, AnimationEvent pEvent)
        {
            bool tAny = false;
            foreach (Component tC in pGo.mComponents.ToArray())
            {
                if (!(tC is MonoBehaviour) || tC.mDestroyed) continue;
                System.Reflection.MethodInfo tM = FindMethod(tC.GetType(), pEvent.functionName, 0) ?? FindMethod(tC.GetType(), pEvent.functionName, 1);
                if (tM == null) continue;
                tAny = true;
                object[] tArgs = null;
                System.Reflection.ParameterInfo[] tPs = tM.GetParameters();
                if (tPs.Length == 1)
                {
                    Type tT = tPs[0].ParameterType;
                    object tArg = tT == typeof(AnimationEvent) ? pEvent : tT == typeof(string) ? pEvent.stringParameter
                        : tT == typeof(float) ? pEvent.floatParameter : tT == typeof(int) ? (object)pEvent.intParameter
                        : pEvent.objectReferenceParameter;
                    tArgs = new[] { tArg };
                }
                Invoke(tC, tM, tArgs);
            }
            if (!tAny) Debug.LogError("AnimationEvent '" + pEvent.functionName + "' on '" + pGo.name + "' has no receiver!");
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination { get; set; }
        public float speed { get; set; } = 3.5f;
        public bool isStopped { get; set; }
    }
}
