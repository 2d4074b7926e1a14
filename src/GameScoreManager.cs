using UnityEngine;
using System.Collections.Generic;
using TallenorCommon.DressOrganization;

/// <summary>
/// Lazily created singleton that loads the score config once and scores the current outfit per
/// scene.
/// </summary>
public class GameScoreManager
{
    private static GameScoreManager mSharedInstance;

    /// <summary>
    /// Resources path of the XML score config, loaded with Resources.Load.
    /// </summary>
    private static string ConfigFilePath = "scoreconfig";

    private TallenorDressController mDressController;

    private Dictionary<string, GameCategoryModel> mCategorys;
    
    private Dictionary<string, GameSuitModel> mSuits;
    
    private Dictionary<string, GameSuitItemModel> mSuitItems;

    private Dictionary<GameSceneNames, GameSceneScore> mSceneScores;

    public static GameScoreManager SharedScore
    {
        get
        {
            // Init runs only on first access, so the XML is read once per run.
            if (mSharedInstance == null)
            {
                mSharedInstance = new GameScoreManager();
				mSharedInstance.Init();
            }
            return mSharedInstance;
        }
    }

    /// <summary>
    /// The dictionaries must exist before loading, as the loader fills them.
    /// </summary>
    private void Init()
    {
        Debug.Log("Score manager init");
        mCategorys = new Dictionary<string, GameCategoryModel>();
        mSuits = new Dictionary<string, GameSuitModel>();
        mSuitItems = new Dictionary<string, GameSuitItemModel>();
        mSceneScores = new Dictionary<GameSceneNames, GameSceneScore>();
        LoadScoreInfoDataFromXmlFile(ConfigFilePath);
        mDressController = TallenorDressController.SharedController;
    }

    private void LoadScoreInfoDataFromXmlFile(string pPath)
    {
        // An empty path is only logged; loading still goes ahead and fails at Resources.Load.
        if (string.IsNullOrEmpty(pPath))
        {
            Debug.LogError("score config file path is empty");
        }
		
		Debug.Log("pPath: " + pPath);
		
		// Throws if the resource is missing, since ToString is called on the result straight away.
		string file = Resources.Load(pPath).ToString();

        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        // No resolver, so external entities or DTDs in the config are not fetched.
        doc.XmlResolver = null;
        doc.LoadXml(file);

        System.Xml.XmlElement dotNode = null;
        dotNode = doc.DocumentElement;

        System.Xml.XmlNodeList categoryXmlNodeList = null;
        categoryXmlNodeList = dotNode.SelectNodes("/score_config/categorys/category");
        foreach (System.Xml.XmlNode nodeDot in categoryXmlNodeList)
        {
            string mScene = nodeDot.Attributes["scene_name"].Value;
            string mCategory = nodeDot.Attributes["category_name"].Value;
            int mScore = int.Parse(nodeDot.Attributes["score"].Value);
            GameCategoryModel model = new GameCategoryModel(mScene, mCategory, mScore);
            // Keyed by category name alone; the same category listed twice, even for two scenes,
            // throws on Add.
            mCategorys.Add(mCategory, model);
        }

        categoryXmlNodeList = dotNode.SelectNodes("/score_config/suits/suit");
        foreach (System.Xml.XmlNode nodeDot in categoryXmlNodeList)
        {
            string mScene = nodeDot.Attributes["scene_name"].Value;
            string mSuit = nodeDot.Attributes["suit_name"].Value;
            // Missing attributes throw on .Value and bad numbers throw in int.Parse; the config
            // must be complete.
            int mScore = int.Parse(nodeDot.Attributes["score"].Value);
            int mLimit = int.Parse(nodeDot.Attributes["limit"].Value);
            GameSuitModel model = new GameSuitModel(mScene, mSuit, mScore, mLimit);
            mSuits.Add(mSuit, model);

            System.Xml.XmlNodeList itemXmlNodeList = null;
            itemXmlNodeList = nodeDot.SelectNodes("item");
            foreach (System.Xml.XmlNode stubXmlDot in itemXmlNodeList)
            {
                string mItem = stubXmlDot.Attributes["model_item"].Value;
                string mCategory = stubXmlDot.Attributes["category_name"].Value;
                // An unknown category is only logged; the item is still added.
                if (!mCategorys.ContainsKey(mCategory))
                {
                    Debug.LogError(mItem + " has no appropriate category");
                }             
                // Each item copies its suit's scene, name, score and limit so a worn item can be
                // traced back to its suit.
                GameSuitItemModel itemModel = new GameSuitItemModel(mScene, mSuit, mScore, mLimit, mItem);
                // A duplicate item is logged, then Add throws, so each model item must belong to
                // one suit only.
                if (mSuitItems.ContainsKey(mItem))
                {
                    Debug.LogError(mItem);
                }             
                mSuitItems.Add(mItem, itemModel);
            }
        }
    }    

    /// <summary>
    /// Rebuilds item-based scene data from the outfit now worn, then scores one scene; returns 0 if
    /// that scene has no data.
    /// </summary>
    public int SceneScore(GameSceneNames pGameScemeName)
    {
        // Scenes with items are dropped first so items taken off since the last call no longer
        // count; fixed-score scenes stay.
        List<GameSceneNames> mSceneNameList = new List<GameSceneNames>();
        foreach(KeyValuePair<GameSceneNames, GameSceneScore> pair in mSceneScores)
        {
            if(pair.Value.hasItem)
            {
                mSceneNameList.Add(pair.Key);
            }
        }

        // Removal is done after the loop because a dictionary cannot change while it is
        // enumerated.
        foreach(GameSceneNames mSceneName in mSceneNameList)
        {
            mSceneScores.Remove(mSceneName);
        }
        
        // Re-adds each currently dressed category so its scene entry is rebuilt.
        foreach(KeyValuePair<string, SkinnedMeshRenderer> pair in mDressController.mDressedSytleItemLinkedRenderers)
        {
			string lCategory = pair.Key;
			TallenorDressStyleCategoryItemData lStyleCategoryItemData = mDressController.CurrStyleItemData(lCategory);
			if(lStyleCategoryItemData != null)
			{
				setModelItem(lStyleCategoryItemData);
			}
        }
        
        if (mSceneScores.ContainsKey(pGameScemeName))
        {
            int gameScore = mSceneScores[pGameScemeName].GetSceneScore(mCategorys, mSuits, mSuitItems);
            return gameScore;
        }
        
        return 0;
    }

    /// <summary>
    /// Same rebuild as SceneScore, then sums the score of every scene.
    /// </summary>
    public int TotalScore()
    {
        List<GameSceneNames> mSceneNameList = new List<GameSceneNames>();
        foreach (KeyValuePair<GameSceneNames, GameSceneScore> pair in mSceneScores)
        {
            if (pair.Value.hasItem)
            {
                mSceneNameList.Add(pair.Key);
            }
        }

        foreach (GameSceneNames mSceneName in mSceneNameList)
        {
            mSceneScores.Remove(mSceneName);
        }
        
        foreach(KeyValuePair<string, SkinnedMeshRenderer> pair in mDressController.mDressedSytleItemLinkedRenderers)
        {
			string lCategory = pair.Key;
			TallenorDressStyleCategoryItemData lStyleCategoryItemData = mDressController.CurrStyleItemData(lCategory);
			if(lStyleCategoryItemData != null)
			{
				setModelItem(lStyleCategoryItemData);
			}
        }

        int gameTotalScore = 0;
        foreach (GameSceneScore sceneScoreModel in mSceneScores.Values)
        {
            gameTotalScore += sceneScoreModel.GetSceneScore(mCategorys, mSuits, mSuitItems);
        }

        return gameTotalScore;
    }
    
    /// <summary>
    /// Files the worn item under the scene its category belongs to; returns false when the category
    /// is unknown or its scene name does not map.
    /// </summary>
    private bool setModelItem(TallenorDressStyleCategoryItemData pStyleCategoryItemData)
    {
        string mCategory = pStyleCategoryItemData.StyleItemInfo.category;
        string mItem = pStyleCategoryItemData.linkedModelItemInfo.name;
        GameSceneNames mSceneName = GameSceneNames.None;

        if (mCategorys.ContainsKey(mCategory))
        {
            // The scene comes from the category entry in the config, not from the item.
            mSceneName = StringToGameSceneNames(mCategorys[mCategory].SceneName);
        }

        if (mSceneName == GameSceneNames.None)
        {
            return false;
        }

        if (mSceneScores.ContainsKey(mSceneName))
        {
            mSceneScores[mSceneName].AddSceneCategary = mCategory;
            mSceneScores[mSceneName].AddSceneItem = mItem;
        }
        else
        {
            GameSceneScore model = new GameSceneScore(mSceneName, 0);
            model.AddSceneCategary = mCategory;
            model.AddSceneItem = mItem;
            mSceneScores.Add(mSceneName, model);
        }

        return true;
    }

    /// <summary>
    /// Sets a fixed score for a scene with no items, such as a scene not scored by outfit.
    /// </summary>
    public void setModelWithoutItem(GameSceneNames pSceneName, int pScore)
    {
        if (mSceneScores.ContainsKey(pSceneName))
        {
            mSceneScores[pSceneName].SceneScore = pScore;
        }
        else
        {
            GameSceneScore model = new GameSceneScore(pSceneName, pScore);
            mSceneScores.Add(pSceneName, model);
        }
    }

    /// <summary>
    /// Only "dressup" and "makeup" map to scenes; any other text, including different case, gives
    /// None.
    /// </summary>
    private GameSceneNames StringToGameSceneNames(string pStringSceneName)
    {
        if (pStringSceneName == "dressup")
        {
            return GameSceneNames.DressUp;
        }
        else if (pStringSceneName == "makeup")
        {
            return GameSceneNames.MakeUp;
        }
        
        return GameSceneNames.None;
    }
}
