// Stand-in for the Unity engine's UnityEngine API: Resources, TextAsset, Texture/Texture2D (PNG via StbImageSharp),
// Material, Shader, Mesh, renderers, MeshFilter, AudioClip (no renderer; the host drives frames).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using StbImageSharp;

namespace UnityEngine
{
    /// Registered resources first, then files under Application.dataPath/Resources (loaded once, then cached).
    public static class Resources
    {
        private static readonly string[] sTextExts = { ".xml", ".txt", ".json", ".csv", ".bytes" };
        private static readonly string[] sImageExts = { ".png", ".jpg" };
        private static readonly string[] sAudioExts = { ".wav", ".ogg", ".mp3" };
        private static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static void ForgetAll() { foreach (Object tO in sCache.Values) tO.mDestroyed = true; sCache.Clear(); }

        public static Object Load(string pPath) { return Load(pPath, typeof(Object)); }
        public static T Load<T>(string pPath) where T : Object { return Load(pPath, typeof(T)) as T; }
        public static Object Load(string pPath, Type pType)
        {
            if (string.IsNullOrEmpty(pPath)) return null;
            Object tAsset;
            if (EngineHost.sResources.TryGetValue(pPath, out tAsset) && Object.Alive(tAsset) && pType.IsInstanceOfType(tAsset)) return tAsset;
            string tBase = Path.Combine(Application.dataPath, "Resources", pPath);
            if (pType.IsAssignableFrom(typeof(TextAsset)) || pType == typeof(TextAsset))
            {
                tAsset = FromFile(tBase, sTextExts, pF => new TextAsset(File.ReadAllBytes(pF)));
                if (tAsset != null) return tAsset;
            }
            if (pType.IsAssignableFrom(typeof(Texture2D)))
            {
                tAsset = FromFile(tBase, sImageExts, pF => Texture2D.FromImageFile(File.ReadAllBytes(pF)));
                if (tAsset != null) return tAsset;
            }
            if (pType.IsAssignableFrom(typeof(AudioClip)))
            {
                tAsset = FromFile(tBase, sAudioExts, AudioClip.FromFile);
                if (tAsset != null) return tAsset;
            }
            return null;
        }

        private static Object FromFile(string pBase, string[] pExts, Func<string, Object> pLoad)
        {
            foreach (string tExt in pExts)
            {
                string tFile = pBase + tExt;
                Object tAsset;
                if (sCache.TryGetValue(tFile, out tAsset) && Object.Alive(tAsset)) return tAsset;
                if (!File.Exists(tFile)) continue;
                tAsset = pLoad(tFile);
                if (tAsset == null) continue;
                tAsset.mName = Path.GetFileNameWithoutExtension(tFile);
                sCache[tFile] = tAsset;
                return tAsset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string pPath) where T : Object
        {
            List<T> tList = new List<T>();
            string tDir = Path.Combine(Application.dataPath, "Resources", pPath);
            if (Directory.Exists(tDir))
            {
                foreach (string tFile in Directory.GetFiles(tDir))
                {
                    T tAsset = Load<T>(Path.Combine(pPath, Path.GetFileNameWithoutExtension(tFile)).Replace('\\', '/'));
                    if (tAsset != null && !tList.Contains(tAsset)) tList.Add(tAsset);
                }
            }
            return tList.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        /// The next Load reads the asset again.
        public static void UnloadAsset(Object pAsset)
        {
            foreach (KeyValuePair<string, Object> tKv in new List<KeyValuePair<string, Object>>(sCache))
            {
                if (ReferenceEquals(tKv.Value, pAsset)) sCache.Remove(tKv.Key);
            }
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] mBytes;
        public TextAsset() : this("") { }
        public TextAsset(string pText) { mBytes = Encoding.UTF8.GetBytes(pText ?? ""); }
        internal TextAsset(byte[] pBytes) { mBytes = pBytes; }
        public string text { get { return new UTF8Encoding(false).GetString(mBytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return (byte[])mBytes.Clone(); } }
        public override string ToString() { return text; }
    }

    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, RGBA4444 = 13, BGRA32 = 14 }

    public class Texture : Object
    {
        internal int mWidth, mHeight;
        public virtual int width { get { return mWidth; } set { mWidth = value; } }
        public virtual int height { get { return mHeight; } set { mHeight = value; } }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    /// Pixels kept as Color[] with row 0 at the bottom (Unity's order).
    public class Texture2D : Texture
    {
        internal Color[] mPixels;

        public Texture2D(int pWidth, int pHeight) : this(pWidth, pHeight, TextureFormat.RGBA32, false) { }
        public Texture2D(int pWidth, int pHeight, TextureFormat pFormat, bool pMipmap)
        {
            mWidth = Math.Max(1, pWidth);
            mHeight = Math.Max(1, pHeight);
            format = pFormat;
            mPixels = new Color[mWidth * mHeight];
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get { return 1; } }
        public override int width { get { return mWidth; } set { } }
        public override int height { get { return mHeight; } set { } }

        private static Texture2D sWhite, sBlack;
        public static Texture2D whiteTexture { get { return Object.Alive(sWhite) ? sWhite : (sWhite = Solid(Color.white)); } }
        public static Texture2D blackTexture { get { return Object.Alive(sBlack) ? sBlack : (sBlack = Solid(Color.black)); } }
        private static Texture2D Solid(Color pColor) { Texture2D tT = new Texture2D(4, 4); tT.Fill(pColor); return tT; }

        internal static Texture2D FromImageFile(byte[] pData)
        {
            Texture2D tTex = new Texture2D(1, 1);
            return tTex.LoadImage(pData) ? tTex : null;
        }

        internal void Fill(Color pColor) { for (int tI = 0; tI < mPixels.Length; tI++) mPixels[tI] = pColor; }

        /// Decodes PNG/JPG data (top row first in the file) into bottom-up rows.
        public bool LoadImage(byte[] pData)
        {
            ImageResult tImg;
            try { tImg = ImageResult.FromMemory(pData, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            mWidth = tImg.Width;
            mHeight = tImg.Height;
            mPixels = new Color[mWidth * mHeight];
            for (int tY = 0; tY < mHeight; tY++)
            {
                int tSrc = (mHeight - 1 - tY) * mWidth * 4;
                for (int tX = 0; tX < mWidth; tX++, tSrc += 4)
                {
                    mPixels[tY * mWidth + tX] = new Color(tImg.Data[tSrc] / 255f, tImg.Data[tSrc + 1] / 255f, tImg.Data[tSrc + 2] / 255f, tImg.Data[tSrc + 3] / 255f);
                }
            }
            return true;
        }

        private int Index(int pX, int pY)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                pX = ((pX % mWidth) + mWidth) % mWidth;
                pY = ((pY % mHeight) + mHeight) % mHeight;
            }
            else
            {
                pX = Mathf.Clamp(pX, 0, mWidth - 1);
                pY = Mathf.Clamp(pY, 0, mHeight - 1);
            }
            return pY * mWidth + pX;
        }

        public Color GetPixel(int pX, int pY) { return mPixels[Index(pX, pY)]; }
        public void SetPixel(int pX, int pY, Color pColor)
        {
            if (pX >= 0 && pX < mWidth && pY >= 0 && pY < mHeight) mPixels[pY * mWidth + pX] = pColor;
        }
        public Color GetPixelBilinear(float pU, float pV)
        {
            float tX = pU * mWidth - 0.5f, tY = pV * mHeight - 0.5f;
            int tX0 = (int)Math.Floor(tX), tY0 = (int)Math.Floor(tY);
            float tFx = tX - tX0, tFy = tY - tY0;
            Color tBottom = Color.LerpUnclamped(GetPixel(tX0, tY0), GetPixel(tX0 + 1, tY0), tFx);
            Color tTop = Color.LerpUnclamped(GetPixel(tX0, tY0 + 1), GetPixel(tX0 + 1, tY0 + 1), tFx);
            return Color.LerpUnclamped(tBottom, tTop, tFy);
        }
        public Color[] GetPixels() { return (Color[])mPixels.Clone(); }
        public Color[] GetPixels(int pMipLevel) { return GetPixels(); }
        public Color[] GetPixels(int pX, int pY, int pWidth, int pHeight)
        {
            Color[] tR = new Color[pWidth * pHeight];
            for (int tY = 0; tY < pHeight; tY++)
            {
                for (int tX = 0; tX < pWidth; tX++) tR[tY * pWidth + tX] = GetPixel(pX + tX, pY + tY);
            }
            return tR;
        }
        public void SetPixels(Color[] pColors)
        {
            if (pColors.Length != mPixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(pColors, mPixels, mPixels.Length);
        }
        public void SetPixels(Color[] pColors, int pMipLevel) { SetPixels(pColors); }
        public void SetPixels(int pX, int pY, int pWidth, int pHeight, Color[] pColors)
        {
            for (int tY = 0; tY < pHeight; tY++)
            {
                for (int tX = 0; tX < pWidth; tX++) SetPixel(pX + tX, pY + tY, pColors[tY * pWidth + tX]);
            }
        }
        public Color32[] GetPixels32() { return Array.ConvertAll(mPixels, pC => (Color32)pC); }
        public void SetPixels32(Color32[] pColors) { SetPixels(Array.ConvertAll(pColors, pC => (Color)pC)); }
        public void Apply() { }
        public void Apply(bool pUpdateMipmaps) { }
        public void Apply(bool pUpdateMipmaps, bool pMakeNoLongerReadable) { }
        public bool Resize(int pWidth, int pHeight)
        {
            mWidth = pWidth; mHeight = pHeight; mPixels = new Color[pWidth * pHeight];
            return true;
        }
        /// No renderer: the screen reads as opaque black.
        public void ReadPixels(Rect pSource, int pDestX, int pDestY) { ReadPixels(pSource, pDestX, pDestY, false); }
        public void ReadPixels(Rect pSource, int pDestX, int pDestY, bool pRecalculateMipMaps)
        {
            for (int tY = 0; tY < (int)pSource.height; tY++)
            {
                for (int tX = 0; tX < (int)pSource.width; tX++) SetPixel(pDestX + tX, pDestY + tY, Color.black);
            }
        }

        /// 8-bit RGBA PNG (rows written top first).
        public byte[] EncodeToPNG()
        {
            MemoryStream tRaw = new MemoryStream();
            for (int tY = mHeight - 1; tY >= 0; tY--)
            {
                tRaw.WriteByte(0);
                for (int tX = 0; tX < mWidth; tX++)
                {
                    Color32 tC = mPixels[tY * mWidth + tX];
                    tRaw.WriteByte(tC.r); tRaw.WriteByte(tC.g); tRaw.WriteByte(tC.b); tRaw.WriteByte(tC.a);
                }
            }
            MemoryStream tZ = new MemoryStream();
            using (ZLibStream tDeflate = new ZLibStream(tZ, CompressionLevel.Optimal, true)) tRaw.WriteTo(tDeflate);
            MemoryStream tPng = new MemoryStream();
            tPng.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] tHeader = new byte[13];
            WriteBE(tHeader, 0, (uint)mWidth);
            WriteBE(tHeader, 4, (uint)mHeight);
            tHeader[8] = 8; tHeader[9] = 6;
            WriteChunk(tPng, "IHDR", tHeader);
            WriteChunk(tPng, "IDAT", tZ.ToArray());
            WriteChunk(tPng, "IEND", new byte[0]);
            return tPng.ToArray();
        }

        private static void WriteBE(byte[] pBuf, int pAt, uint pV)
        {
            pBuf[pAt] = (byte)(pV >> 24); pBuf[pAt + 1] = (byte)(pV >> 16); pBuf[pAt + 2] = (byte)(pV >> 8); pBuf[pAt + 3] = (byte)pV;
        }

        private static void WriteChunk(Stream pOut, string pType, byte[] pData)
        {
            byte[] tBuf = new byte[pData.Length + 12];
            WriteBE(tBuf, 0, (uint)pData.Length);
            Encoding.ASCII.GetBytes(pType, 0, 4, tBuf, 4);
            Array.Copy(pData, 0, tBuf, 8, pData.Length);
            uint tCrc = 0xFFFFFFFF;
            for (int tI = 4; tI < pData.Length + 8; tI++)
            {
                tCrc ^= tBuf[tI];
                for (int tK = 0; tK < 8; tK++) tCrc = (tCrc & 1) != 0 ? 0xEDB88320 ^ (tCrc >> 1) : tCrc >> 1;
            }
            WriteBE(tBuf, pData.Length + 8, ~tCrc);
            pOut.Write(tBuf, 0, tBuf.Length);
        }

        internal override void AfterCopy() { mPixels = (Color[])mPixels.Clone(); }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
        public static Shader Find(string pName)
        {
            Shader tS;
            if (!sShaders.TryGetValue(pName, out tS) || !Object.Alive(tS)) sShaders[pName] = tS = new Shader { mName = pName };
            return tS;
        }
    }

    /// Properties by name; color is "_Color", mainTexture "_MainTex".
    public class Material : Object
    {
        private Dictionary<string, object> mProps = new Dictionary<string, object>();

        public Material(Shader pShader) { shader = pShader; mProps["_Color"] = Color.white; }
        public Material(Material pSource)
        {
            shader = pSource.shader;
            mName = pSource.mName;
            renderQueue = pSource.renderQueue;
            mProps = new Dictionary<string, object>(pSource.mProps);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_Offset", Vector2.zero); } set { mProps["_MainTex_ST_Offset"] = value; } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_ST_Scale", Vector2.one); } set { mProps["_MainTex_ST_Scale"] = value; } }

        private T Get<T>(string pName, T pDefault) { object tV; return mProps.TryGetValue(pName, out tV) && tV is T ? (T)tV : pDefault; }
        public bool HasProperty(string pName) { return mProps.ContainsKey(pName) || pName == "_Color" || pName == "_MainTex"; }
        public Color GetColor(string pName) { return Get(pName, pName == "_Color" ? Color.white : Color.clear); }
        public void SetColor(string pName, Color pValue) { mProps[pName] = pValue; }
        public Texture GetTexture(string pName) { Texture tT = Get<Texture>(pName, null); return Object.Alive(tT) ? tT : null; }
        public void SetTexture(string pName, Texture pValue) { mProps[pName] = pValue; }
        public float GetFloat(string pName) { return Get(pName, 0f); }
        public void SetFloat(string pName, float pValue) { mProps[pName] = pValue; }
        public int GetInt(string pName) { return (int)GetFloat(pName); }
        public void SetInt(string pName, int pValue) { mProps[pName] = (float)pValue; }
        public Vector4 GetVector(string pName) { return Get(pName, Vector4.zero); }
        public void SetVector(string pName, Vector4 pValue) { mProps[pName] = pValue; }
        public void CopyPropertiesFromMaterial(Material pOther) { mProps = new Dictionary<string, object>(pOther.mProps); }
        internal override void AfterCopy() { mProps = new Dictionary<string, object>(mProps); }
    }

    public sealed class Mesh : Object
    {
        internal Vector3[] mVertices = new Vector3[0];
        internal Vector2[] mUv = new Vector2[0];
        internal int[] mTriangles = new int[0];
        private Vector3[] mNormals = new Vector3[0];
        private Color[] mColors = new Color[0];
        private Vector2[] mUv2 = new Vector2[0];

        public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])mUv.Clone(); } set { mUv = (Vector2[])value.Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])mUv2.Clone(); } set { mUv2 = (Vector2[])value.Clone(); } }
        public int[] triangles { get { return (int[])mTriangles.Clone(); } set { mTriangles = (int[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])mNormals.Clone(); } set { mNormals = (Vector3[])value.Clone(); } }
        public Color[] colors { get { return (Color[])mColors.Clone(); } set { mColors = (Color[])value.Clone(); } }
        public int vertexCount { get { return mVertices.Length; } }
        public int subMeshCount { get { return 1; } set { } }
        public Bounds bounds { get; set; }
        public int[] GetTriangles(int pSubMesh) { return triangles; }

        public void Clear() { mVertices = new Vector3[0]; mUv = new Vector2[0]; mUv2 = new Vector2[0]; mTriangles = new int[0]; mNormals = new Vector3[0]; mColors = new Color[0]; }
        public void RecalculateBounds()
        {
            if (mVertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds tB = new Bounds(mVertices[0], Vector3.zero);
            foreach (Vector3 tV in mVertices) tB.Encapsulate(tV);
            bounds = tB;
        }
        public void RecalculateNormals()
        {
            Vector3[] tN = new Vector3[mVertices.Length];
            for (int tI = 0; tI + 2 < mTriangles.Length; tI += 3)
            {
                int tA = mTriangles[tI], tB = mTriangles[tI + 1], tC = mTriangles[tI + 2];
                Vector3 tFace = Vector3.Cross(mVertices[tB] - mVertices[tA], mVertices[tC] - mVertices[tA]);
                tN[tA] += tFace; tN[tB] += tFace; tN[tC] += tFace;
            }
            for (int tI = 0; tI < tN.Length; tI++) tN[tI] = tN[tI].normalized;
            mNormals = tN;
        }
        public void MarkDynamic() { }
        internal override void AfterCopy()
        {
            mVertices = (Vector3[])mVertices.Clone(); mUv = (Vector2[])mUv.Clone(); mTriangles = (int[])mTriangles.Clone();
        }
    }

    /// material copies the shared material on first access (as Unity); sharedMaterial does not.
    public class Renderer : Component
    {
        private Material[] mMaterials = new Material[0];
        private bool[] mInstanced = new bool[0];

        public bool enabled { get; set; } = true;
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Material sharedMaterial
        {
            get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
            set { sharedMaterials = mMaterials.Length > 1 ? Replace0(value) : new[] { value }; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])mMaterials.Clone(); }
            set { mMaterials = (Material[])value.Clone(); mInstanced = new bool[mMaterials.Length]; }
        }
        public Material material
        {
            get { return mMaterials.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; if (mInstanced.Length > 0) mInstanced[0] = true; }
        }
        public Material[] materials
        {
            get { for (int tI = 0; tI < mMaterials.Length; tI++) Instance(tI); return (Material[])mMaterials.Clone(); }
            set { sharedMaterials = value; for (int tI = 0; tI < mInstanced.Length; tI++) mInstanced[tI] = true; }
        }

        private Material[] Replace0(Material pM) { Material[] tR = (Material[])mMaterials.Clone(); tR[0] = pM; return tR; }
        private Material Instance(int pIndex)
        {
            if (!mInstanced[pIndex] && mMaterials[pIndex] != null)
            {
                Material tCopy = new Material(mMaterials[pIndex]);
                tCopy.mName = mMaterials[pIndex].mName + " (Instance)";
                mMaterials[pIndex] = tCopy;
            }
            mInstanced[pIndex] = true;
            return mMaterials[pIndex];
        }
        internal override void AfterCopy()
        {
            mMaterials = (Material[])mMaterials.Clone();
            mInstanced = new bool[mMaterials.Length];
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public Bounds localBounds { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh mMesh;
        private bool mOwnMesh;
        public Mesh sharedMesh { get { return mMesh; } set { mMesh = value; mOwnMesh = false; } }
        public Mesh mesh
        {
            get
            {
                if (!mOwnMesh && mMesh != null) { mMesh = (Mesh)Object.Instantiate(mMesh); mOwnMesh = true; }
                return mMesh;
            }
            set { mMesh = value; mOwnMesh = true; }
        }
        internal override void AfterCopy() { mOwnMesh = false; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;

        public static AudioClip Create(string pName, int pLengthSamples, int pChannels, int pFrequency, bool pStream)
        {
            return new AudioClip { mName = pName, samples = pLengthSamples, channels = pChannels, frequency = pFrequency, length = (float)pLengthSamples / pFrequency };
        }
        /// Host helper: a clip of pLength seconds.
        public static AudioClip Create(string pName, float pLength) { return Create(pName, (int)Math.Round(pLength * 44100), 1, 44100, false); }

        /// Length from a WAV header; other formats load with length 0.
        internal static Object FromFile(string pFile)
        {
            byte[] tData = File.ReadAllBytes(pFile);
            AudioClip tClip = new AudioClip();
            if (tData.Length >= 12 && Encoding.ASCII.GetString(tData, 0, 4) == "RIFF")
            {
                int tByteRate = 0;
                for (int tAt = 12; tAt + 8 <= tData.Length;)
                {
                    string tId = Encoding.ASCII.GetString(tData, tAt, 4);
                    int tSize = BitConverter.ToInt32(tData, tAt + 4);
                    if (tId == "fmt " && tAt + 16 <= tData.Length)
                    {
                        tClip.channels = BitConverter.ToInt16(tData, tAt + 10);
                        tClip.frequency = BitConverter.ToInt32(tData, tAt + 12);
                        tByteRate = BitConverter.ToInt32(tData, tAt + 16);
                    }
                    else if (tId == "data" && tByteRate > 0)
                    {
                        tClip.length = (float)tSize / tByteRate;
                        tClip.samples = (int)(tClip.length * tClip.frequency);
                    }
                    tAt += 8 + tSize + (tSize & 1);
                }
            }
            return tClip;
        }
    }
}
