// The art the engine would load, as blank placeholders: one prefab per model item of the dress
// catalogue (a quad with uv on a SkinnedMeshRenderer; face, eyelash and eyecolor also carry a
// MegaMorph). The start and the tests register it; no art is written.
using System;
using System.IO;
using System.Xml;
using UnityEngine;

public static class PlaceholderArt
{
    /// <summary>
    /// The project's Assets folder, found upward from the program's folder.
    /// </summary>
    public static string FindAssetsPath()
    {
        DirectoryInfo tDirectory = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(tDirectory.FullName, "Assets", "Resources")))
        {
            tDirectory = tDirectory.Parent;
        }
        return Path.Combine(tDirectory.FullName, "Assets");
    }

    public static void RegisterModelItems()
    {
        XmlDocument tDocument = new XmlDocument();
        tDocument.Load(Path.Combine(Application.dataPath, "Resources", "dress_catalogue.xml"));
        foreach (XmlNode tItem in tDocument.SelectNodes("//item"))
        {
            string tModelItem = tItem.Attributes["model_item"].Value;
            EngineHost.RegisterResource(tModelItem, NewModelArt(tModelItem));
        }
    }

    public static GameObject NewModelArt(string pName)
    {
        GameObject tArt = EngineHost.NewAsset(pName);
        SkinnedMeshRenderer tRenderer = tArt.AddComponent<SkinnedMeshRenderer>();
        tRenderer.sharedMesh = NewQuad();
        tRenderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
        tRenderer.sharedMaterial.mainTexture = new Texture2D(8, 8);
        if (pName.Contains("_face_") || pName.Contains("_eyelash_") || pName.Contains("_eyecolor_"))
        {
            tArt.AddComponent<MegaMorph>();
        }
        return tArt;
    }

    /// <summary>
    /// A unit quad facing -z, uv (0,0) at its bottom-left corner.
    /// </summary>
    public static Mesh NewQuad()
    {
        Mesh tMesh = new Mesh();
        tMesh.vertices = new Vector3[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) };
        tMesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f) };
        tMesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
        return tMesh;
    }
}
