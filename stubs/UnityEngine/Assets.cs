// Stand-in for the Unity engine's UnityEngine API: Resources, TextAsset, Texture/Texture2D (PNG via StbImageSharp),
// Material, Shader, Mesh, renderers, AudioClip (no renderer; the host drives frames).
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
        public static Object Load(string pPath, Type pType)
        {
            if (string.IsNullOrEmpty(pPath)) return null;
            Object tAsset;
            if (EngineHost.sResources.TryGetValue(pPath, out tAsset) && Object.Alive(tAsset) && pType.IsInstanceOfType(tAsset)) return tAsset;
            string tBase = Path.Combine(Application.dataPath, "Resources", pPath);
            if (pType.IsAssignableFrom(typeof(TextAsset)))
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
        internal TextAsset(byte[] pBytes) { mBytes = pBytes; }
        public string text { get { return new UTF8Encoding(false).GetString(mBytes).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }


    public class Texture : Object
    {
        internal int mWidth, mHeight;
        public int width { get { return mWidth; } }
        public int height { get { return mHeight; } }
    }

    /// Pixels kept as Color[] with row 0 at the bottom (Unity's order).
    public class Texture2D : Texture
    {
        internal Color[] mPixels;

        public Texture2D(int pWidth, int pHeight)
        {
            mWidth = Math.Max(1, pWidth);
            mHeight = Math.Max(1, pHeight);
            mPixels = new Color[mWidth * mHeight];
        }

        internal static Texture2D FromImageFile(byte[] pData)
        {
            Texture2D tTex = new Texture2D(1, 1);
            return tTex.LoadImage(pData) ? tTex : null;
        }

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

        /// Coordinates outside the texture are clamped.
        public Color GetPixel(int pX, int pY) { return mPixels[Mathf.Clamp(pY, 0, mHeight - 1) * mWidth + Mathf.Clamp(pX, 0, mWidth - 1)]; }
        public void SetPixel(int pX, int pY, Color pColor)
        {
            if (pX >= 0 && pX < mWidth && pY >= 0 && pY < mHeight) mPixels[pY * mWidth + pX] = pColor;
        }
        public Color[] GetPixels() { return (Color[])mPixels.Clone(); }
        public void SetPixels(Color[] pColors)
        {
            if (pColors.Length != mPixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(pColors, mPixels, mPixels.Length);
        }
        public void Apply() { }
        /// 8-bit RGBA PNG (rows written top first).
        public byte[] EncodeToPNG()
        {
            MemoryStream tRaw = new MemoryStream();
            for (int tY = mHeight - 1; tY >= 0; tY--)
            {
                tRaw.WriteByte(0);
                for (int tI = tY * mWidth * 4; tI < (tY + 1) * mWidth * 4; tI++)
                {
                    tRaw.WriteByte((byte)Math.Round(Mathf.Clamp01(mPixels[tI / 4][tI % 4]) * 255f));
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
        public static Shader Find(string pName) { return new Shader { mName = pName }; }
    }

    public class Material : Object
    {
        public Material(Shader pShader) { }
        public Material(Material pSource) { mName = pSource.mName; color = pSource.color; mainTexture = pSource.mainTexture; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] mVertices = new Vector3[0];
        private Vector2[] mUv = new Vector2[0];
        private int[] mTriangles = new int[0];

        public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])mUv.Clone(); } set { mUv = (Vector2[])value.Clone(); } }
        public int[] triangles { get { return (int[])mTriangles.Clone(); } set { mTriangles = (int[])value.Clone(); } }
    }

    /// material copies the shared material on first access (as Unity); sharedMaterial does not.
    public class Renderer : Component
    {
        private Material[] mMaterials = new Material[0];
        private bool mInstanced;

        public Material sharedMaterial
        {
            get { return mMaterials.Length > 0 ? mMaterials[0] : null; }
            set { mMaterials = new[] { value }; mInstanced = false; }
        }
        public Material material
        {
            get
            {
                if (!mInstanced) mMaterials = Array.ConvertAll(mMaterials, pM => pM == null ? null : new Material(pM) { name = pM.name + " (Instance)" });
                mInstanced = true;
                return mMaterials.Length > 0 ? mMaterials[0] : null;
            }
        }
        internal override void AfterCopy() { mInstanced = false; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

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
                    if (tId == "fmt " && tAt + 20 <= tData.Length) tByteRate = BitConverter.ToInt32(tData, tAt + 16);
                    else if (tId == "data" && tByteRate > 0) tClip.length = (float)tSize / tByteRate;
                    tAt += 8 + tSize + (tSize & 1);
                }
            }
            return tClip;
        }
    }
}
