using UnityEngine;
using System.Collections.Generic;

namespace TallenorCommon.DressOrganization
{
    /// <summary>
    /// Dresses a target character with catalogue style items: items are prepared, then put on (their
    /// art loaded) under the character, one per category. What is dressed is kept per character.
    /// </summary>
    public class TallenorDressController : MonoBehaviour
    {
        private static TallenorDressController mSharedController;

        /// <summary>
        /// The target character's dressed renderer per category.
        /// </summary>
        public Dictionary<string, SkinnedMeshRenderer> mDressedSytleItemLinkedRenderers = new Dictionary<string, SkinnedMeshRenderer>();

        private Transform mCharacter;
        private Transform mRootBone;
        private Dictionary<string, Transform> mBones = new Dictionary<string, Transform>();
        private Dictionary<Transform, Dictionary<string, SkinnedMeshRenderer>> mCharacterRenderers = new Dictionary<Transform, Dictionary<string, SkinnedMeshRenderer>>();
        private Dictionary<GameObject, TallenorDressStyleCategoryItemData> mDressedItemDatas = new Dictionary<GameObject, TallenorDressStyleCategoryItemData>();
        private Dictionary<string, TallenorDressStyleCategoryItemData> mWillAddedItems = new Dictionary<string, TallenorDressStyleCategoryItemData>();

        public static TallenorDressController SharedController
        {
            get { return mSharedController; }
        }

        void Awake()
        {
            mSharedController = this;
        }

        /// <summary>
        /// Makes pCharacter the target (prepared items are dropped) and puts its missing basic items on.
        /// </summary>
        public void SetDressCharacter(Transform pCharacter, string pRootBoneName)
        {
            mCharacter = pCharacter;
            mWillAddedItems.Clear();
            mBones.Clear();
            mRootBone = FindBone(pCharacter, pRootBoneName);
            CollectBones(mRootBone);
            if (!mCharacterRenderers.TryGetValue(pCharacter, out mDressedSytleItemLinkedRenderers))
            {
                mDressedSytleItemLinkedRenderers = new Dictionary<string, SkinnedMeshRenderer>();
                mCharacterRenderers.Add(pCharacter, mDressedSytleItemLinkedRenderers);
            }
            TallenorDressAssetManager tManager = TallenorDressAssetManager.SharedManager;
            foreach (TallenorDressCategoryInfo tCategory in tManager.mCategories)
            {
                List<TallenorDressStyleCategoryItemData> tItems = tManager.CategoryStyleItems(tCategory.name, false);
                if (tCategory.isBasic && CurrStyleItemData(tCategory.name) == null && tItems.Count > 0)
                {
                    mWillAddedItems[tCategory.name] = tItems[0];
                }
            }
            UpdateStyleItems(false, false, false);
        }

        /// <summary>
        /// True when every basic category is dressed on the target character.
        /// </summary>
        public bool AllBasicDressPrepareIsReady
        {
            get
            {
                return mCharacter != null && TallenorDressAssetManager.SharedManager.mCategories.TrueForAll(
                    tCategory => !tCategory.isBasic || CurrStyleItemData(tCategory.name) != null);
            }
        }

        /// <summary>
        /// Prepares the design's items (category -> style item name), locked packs included.
        /// </summary>
        public void PrepareDesignStyleItems(Dictionary<string, string> pDesign)
        {
            foreach (KeyValuePair<string, string> tPair in pDesign)
            {
                TallenorDressStyleCategoryItemData tItem = TallenorDressAssetManager.SharedManager.mStyleItems.Find(
                    tData => tData.StyleItemInfo.name == tPair.Value && tData.StyleItemInfo.category == tPair.Key);
                if (tItem == null)
                {
                    Debug.LogWarning("unknown dress style item: " + tPair.Key + " = " + tPair.Value);
                    continue;
                }
                mWillAddedItems[tPair.Key] = tItem;
            }
        }

        /// <summary>
        /// Prepares a random unlocked item per random category.
        /// </summary>
        public void PrepareRandomStyleItems(bool pSkipDressedCategories)
        {
            TallenorDressAssetManager tManager = TallenorDressAssetManager.SharedManager;
            foreach (TallenorDressCategoryInfo tCategory in tManager.mCategories)
            {
                List<TallenorDressStyleCategoryItemData> tItems = tManager.CategoryStyleItems(tCategory.name, true);
                if (tCategory.isRandom && tItems.Count > 0)
                {
                    mWillAddedItems[tCategory.name] = tItems[Random.Range(0, tItems.Count)];
                }
            }
        }

        /// <summary>
        /// Art loads when an item is put on, so prepared items are always ready.
        /// </summary>
        public bool AllWillAddedStyleItemsIsReady
        {
            get { return true; }
        }

        /// <summary>
        /// Puts the prepared items on the target, each replacing its category's item.
        /// pShowAllItems: hidden dressed items are shown again; pUnloadUnusedAssets: art no longer used
        /// is freed afterwards.
        /// </summary>
        public void UpdateStyleItems(bool pTakeOffUnprepared, bool pShowAllItems, bool pUnloadUnusedAssets)
        {
            if (mCharacter == null)
            {
                Debug.LogWarning("no dress character");
                return;
            }
            foreach (TallenorDressStyleCategoryItemData tItem in mWillAddedItems.Values)
            {
                PutOnStyleItem(tItem);
            }
            mWillAddedItems.Clear();
            foreach (SkinnedMeshRenderer tRenderer in mDressedSytleItemLinkedRenderers.Values)
            {
                if (pShowAllItems && tRenderer != null)
                {
                    tRenderer.gameObject.SetActive(true);
                }
            }
            if (pUnloadUnusedAssets)
            {
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Instantiates the art (a prefab the host registers under the model item name) under the
        /// character; its renderer is named after the model item (which holds the category) and gets a
        /// texture named after the style item, bound to the character's bones. Missing art skips the item.
        /// </summary>
        private void PutOnStyleItem(TallenorDressStyleCategoryItemData pItem)
        {
            string tCategory = pItem.StyleItemInfo.category;
            string tModelItem = pItem.linkedModelItemInfo.name;
            GameObject tArt = Resources.Load(tModelItem, typeof(GameObject)) as GameObject;
            if (tArt == null)
            {
                Debug.LogWarning("dress model art not found, item skipped: " + tModelItem);
                return;
            }
            TakeOffStyleItem(tCategory);
            TallenorDressCategoryInfo tCategoryInfo = TallenorDressAssetManager.SharedManager.mCategories.Find(tInfo => tInfo.name == tCategory);
            if (tCategoryInfo != null && !string.IsNullOrEmpty(tCategoryInfo.covers))
            {
                TakeOffStyleItem(tCategoryInfo.covers);
            }
            GameObject tInstance = Instantiate(tArt);
            tInstance.name = tModelItem;
            tInstance.transform.SetParent(mCharacter, false);
            SkinnedMeshRenderer tRenderer = tInstance.GetComponentInChildren<SkinnedMeshRenderer>();
            if (tRenderer == null)
            {
                Debug.LogWarning("dress model art has no SkinnedMeshRenderer, item skipped: " + tModelItem);
                Destroy(tInstance);
                return;
            }
            tRenderer.gameObject.name = tModelItem;
            Texture2D tTexture = Resources.Load(pItem.StyleItemInfo.name, typeof(Texture2D)) as Texture2D;
            if (tTexture == null)
            {
                tTexture = new Texture2D(2, 2);
                tTexture.name = pItem.StyleItemInfo.name;
            }
            if (tRenderer.sharedMaterial == null)
            {
                tRenderer.sharedMaterial = new Material(Shader.Find("Diffuse"));
            }
            tRenderer.material.mainTexture = tTexture;
            Transform[] tItemBones = tRenderer.bones;
            for (int i = 0; i < tItemBones.Length; i++)
            {
                if (tItemBones[i] != null && mBones.ContainsKey(tItemBones[i].name))
                {
                    tItemBones[i] = mBones[tItemBones[i].name];
                }
            }
            tRenderer.bones = tItemBones;
            tRenderer.rootBone = mRootBone != null ? mRootBone : tRenderer.rootBone;
            mDressedSytleItemLinkedRenderers[tCategory] = tRenderer;
            mDressedItemDatas[tRenderer.gameObject] = pItem;
        }

        private void CollectBones(Transform pBone)
        {
            for (int i = 0; pBone != null && i < pBone.childCount; i++)
            {
                CollectBones(pBone.GetChild(i));
            }
            if (pBone != null)
            {
                mBones[pBone.name] = pBone;
            }
        }

        private static Transform FindBone(Transform pParent, string pName)
        {
            for (int i = 0; i < pParent.childCount; i++)
            {
                Transform tChild = pParent.GetChild(i);
                Transform tFound = tChild.name == pName ? tChild : FindBone(tChild, pName);
                if (tFound != null)
                {
                    return tFound;
                }
            }
            return null;
        }

        private void TakeOffStyleItem(string pCategory)
        {
            SkinnedMeshRenderer tRenderer;
            if (mDressedSytleItemLinkedRenderers.TryGetValue(pCategory, out tRenderer))
            {
                mDressedSytleItemLinkedRenderers.Remove(pCategory);
                RemoveDressedItem(tRenderer, mCharacter);
            }
        }

        /// <summary>
        /// Hides, detaches and destroys the item's instance (the child of the character holding it).
        /// </summary>
        private void RemoveDressedItem(SkinnedMeshRenderer pRenderer, Transform pCharacter)
        {
            if (pRenderer == null)
            {
                return;
            }
            mDressedItemDatas.Remove(pRenderer.gameObject);
            Transform tRoot = pRenderer.transform;
            while (tRoot.parent != null && tRoot.parent != pCharacter)
            {
                tRoot = tRoot.parent;
            }
            tRoot = tRoot.parent == null ? pRenderer.transform : tRoot;
            tRoot.gameObject.SetActive(false);
            tRoot.parent = null;
            Destroy(tRoot.gameObject);
        }

        /// <summary>
        /// Takes every dressed item off pCharacter.
        /// </summary>
        public void CleanDressCharacter(Transform pCharacter)
        {
            Dictionary<string, SkinnedMeshRenderer> tRenderers;
            if (pCharacter == null || !mCharacterRenderers.TryGetValue(pCharacter, out tRenderers))
            {
                return;
            }
            foreach (SkinnedMeshRenderer tRenderer in tRenderers.Values)
            {
                RemoveDressedItem(tRenderer, pCharacter);
            }
            tRenderers.Clear();
            if (pCharacter != mCharacter)
            {
                mCharacterRenderers.Remove(pCharacter);
            }
        }

        /// <summary>
        /// The item dressed in pCategory on the target character, or null.
        /// </summary>
        public TallenorDressStyleCategoryItemData CurrStyleItemData(string pCategory)
        {
            SkinnedMeshRenderer tRenderer;
            mDressedSytleItemLinkedRenderers.TryGetValue(pCategory, out tRenderer);
            return tRenderer == null ? null : GetDressStyleCategoryItemData(tRenderer.gameObject);
        }

        /// <summary>
        /// The item a dressed renderer's GameObject shows, or null.
        /// </summary>
        public TallenorDressStyleCategoryItemData GetDressStyleCategoryItemData(GameObject pRendererObject)
        {
            TallenorDressStyleCategoryItemData tItem = null;
            if (pRendererObject != null)
            {
                mDressedItemDatas.TryGetValue(pRendererObject, out tItem);
            }
            return tItem;
        }
    }
}
