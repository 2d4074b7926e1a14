// Stand-in for the Unity engine's UnityEngine API: Resources, TextAsset, Texture/Texture2D (PNG via StbImageSharp),
// Material, Shader, Mesh, renderers, AudioClip (no renderer; the host drives frames).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StbImageSharp;

namespace UnityEngine
{
    /// Registered resources first, then files under Application.dataPath/Resources (loaded once, then cached).
    public static class Resources
    {
        private static readonly string[] sTextExts = { ".xml", ".txt", ".json", ".csv" };
        private static readonly string[] sImageExts = { ".png" };
        private static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static void ForgetAll() { foreach (Object tO in sCache.Values) tO.mDestroyed = true; sCache.Clear(); }

        public static Object Load(string pPath) { return Load(pPath, typeof(Object)); }
        public static Object Load(string pPath, Type pType)
        {
            if (string.IsNullOrEmpty(pPath)) return null;
            Object tAsset;
            if (EngineHost.sResources.TryGetValue(pPath, out tAsset) && Object.Alive(tAsset) && pType.IsInstanceOfType(tAsset)) return tAsset;
            string tBase = Path.Combine(Application.dataPath, "Resources", pPath);
            // Only .xml, .txt, .json and .csv files become a TextAsset, and only .png files a
            // Texture2D, in this stub; Unity's importer also takes other types, such as .bytes
            // text assets and .jpg images.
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

        /// <summary>
        /// Does nothing here and keeps the file cache; Unity frees the assets that nothing
        /// references.
        /// </summary>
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

        /// Decodes PNG data (top row first in the file) into bottom-up rows.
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
        /// <summary>
        /// Empty here because pixels are read straight from the array; Unity uploads the changes to
        /// the GPU.
        /// </summary>
        public void Apply() { }

        internal override void AfterCopy() { mPixels = (Color[])mPixels.Clone(); }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Gives a new Shader for any name in this stub; Unity returns null when no shader has that
        /// name.
        /// </summary>
        public static Shader Find(string pName) { return new Shader { mName = pName }; }
    }

    public class Material : Object
    {
        /// <summary>
        /// The shader argument is ignored here, so the material keeps only its default white color;
        /// Unity builds the material from the shader.
        /// </summary>
        public Material(Shader pShader) { }
        /// <summary>
        /// Copies only name, color and main texture; Unity copies every property of the source
        /// material.
        /// </summary>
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

    /// Engine content the host registers; its length (seconds) is the host's.
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }
}
