using UnityEngine;
using System.Collections.Generic;
using System.Xml;

namespace TallenorCommon.DressOrganization
{
    /// <summary>
    /// Holds the dress catalogue (resource "dress_catalogue": categories and style items) and keeps
    /// which model packs are unlocked, in PlayerPrefs.
    /// </summary>
    public class TallenorDressAssetManager
    {
        private const string UnlockedPackKeyPrefix = "TallenorDressModelPackUnlocked_";

        private static TallenorDressAssetManager mSharedManager;

        internal List<TallenorDressCategoryInfo> mCategories = new List<TallenorDressCategoryInfo>();
        internal List<TallenorDressStyleCategoryItemData> mStyleItems = new List<TallenorDressStyleCategoryItemData>();

        /// <summary>
        /// Loads the catalogue on first use; kept once it has loaded.
        /// </summary>
        public static TallenorDressAssetManager SharedManager
        {
            get
            {
                if (mSharedManager != null)
                {
                    return mSharedManager;
                }
                TallenorDressAssetManager tManager = new TallenorDressAssetManager();
                TextAsset tText = Resources.Load("dress_catalogue") as TextAsset;
                if (tText == null)
                {
                    Debug.LogError("dress catalogue not found");
                    return tManager;
                }
                XmlDocument tDoc = new XmlDocument();
                tDoc.LoadXml(tText.text);
                foreach (XmlNode tNode in tDoc.SelectNodes("/dress_catalogue/categories/category"))
                {
                    TallenorDressCategoryInfo tCategory = new TallenorDressCategoryInfo();
                    tCategory.name = Attribute(tNode, "name");
                    tCategory.isBasic = Attribute(tNode, "basic") == "true";
                    tCategory.isRandom = Attribute(tNode, "random") == "true";
                    tCategory.covers = Attribute(tNode, "covers");
                    tManager.mCategories.Add(tCategory);
                }
                foreach (XmlNode tNode in tDoc.SelectNodes("/dress_catalogue/style_items/item"))
                {
                    tManager.mStyleItems.Add(new TallenorDressStyleCategoryItemData(Attribute(tNode, "name"),
                        Attribute(tNode, "category"), Attribute(tNode, "model_item"), Attribute(tNode, "pack")));
                }
                mSharedManager = tManager;
                return tManager;
            }
        }

        private static string Attribute(XmlNode pNode, string pName)
        {
            XmlAttribute tAttribute = pNode.Attributes[pName];
            return tAttribute == null ? string.Empty : tAttribute.Value;
        }

        /// <summary>
        /// A category's style items in catalogue order, without those of locked packs if asked.
        /// </summary>
        internal List<TallenorDressStyleCategoryItemData> CategoryStyleItems(string pCategory, bool pUnlockedOnly)
        {
            return mStyleItems.FindAll(tItem => tItem.StyleItemInfo.category == pCategory
                && !(pUnlockedOnly && DressModelPackIsLocked(tItem.StyleItemInfo.modelPack)));
        }

        /// <summary>
        /// A named pack is locked until unlocked; items with no pack are free.
        /// </summary>
        public bool DressModelPackIsLocked(string pPack)
        {
            return !string.IsNullOrEmpty(pPack) && PlayerPrefs.GetInt(UnlockedPackKeyPrefix + pPack, 0) == 0;
        }

        /// <summary>
        /// Unlocks the packs for good, from a new purchase or a restored one.
        /// </summary>
        public void UnlockDressModelPack(string[] pPacks, bool pIsPurchasedNew)
        {
            foreach (string tPack in pPacks)
            {
                PlayerPrefs.SetInt(UnlockedPackKeyPrefix + tPack, 1);
            }
            PlayerPrefs.Save();
        }
    }
}
