using UnityEngine;

namespace TallenorCommon.GlobalCommon
{
    /// <summary>
    /// Settings and helpers shared by every scene.
    /// </summary>
    public static class TallenorGlobalDefs
    {
        public const string ResourceName_TextureWhite = "common/texture_white";

        /// <summary>
        /// Music and sound switch, kept in PlayerPrefs; on until the player turns it off.
        /// </summary>
        public static bool Settings_MusicIsOn
        {
            get { return PlayerPrefs.GetInt("Settings_MusicIsOn", 1) != 0; }
            set { PlayerPrefs.SetInt("Settings_MusicIsOn", value ? 1 : 0); }
        }

        public static GameObject AddChild(GameObject pParent, GameObject pPrefab)
        {
            return AddChild(pParent, null, pPrefab);
        }

        /// <summary>
        /// Instantiates the prefab under the parent keeping the prefab's local position, rotation and
        /// scale; a null prefab gives an empty child. A null name keeps the prefab's name.
        /// </summary>
        public static GameObject AddChild(GameObject pParent, string pName, GameObject pPrefab)
        {
            GameObject tChild = pPrefab != null ? Object.Instantiate(pPrefab) : new GameObject("GameObject");
            if (pPrefab != null)
            {
                tChild.name = pPrefab.name;
            }
            if (pName != null)
            {
                tChild.name = pName;
            }
            if (pParent != null)
            {
                tChild.transform.SetParent(pParent.transform, false);
            }
            return tChild;
        }

        public static void CleanUnusedAssets()
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
}
