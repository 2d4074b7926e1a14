/*
 * Loads score rules from an XML resource once, then rebuilds per-scene scores from what the dress
 * controller reports as currently dressed. SharedScore creates the single instance lazily and
 * loads the config before returning it. SceneScore and TotalScore each drop every scene entry that
 * holds items, then re-add categories and items for each dressed category through setModelItem.
 * After that they ask GameSceneScore to compute. Entries created by setModelWithoutItem survive
 * rebuilds as long as no item is added to them.
 */
using UnityEngine;
using System.Collections.Generic;
using TallenorCommon.DressOrganization;

public class GameScoreManager
{
    private static GameScoreManager mSharedInstance;

    /// <summary>
    /// Resources path of the score XML, given without an extension as Resources.Load expects.
    /// </summary>
    private static string ConfigFilePath = "scoreconfig";

    private TallenorDressController mDressController;

    /// <summary>
    /// Keyed by category_name; a second config entry with the same name makes Dictionary.Add throw
    /// while loading.
    /// </summary>
    private Dictionary<string, GameCategoryModel> mCategorys;
    
    private Dictionary<string, GameSuitModel> mSuits;
    
    /// <summary>
    /// Keyed by model_item, so an item name can belong to only one suit.
    /// </summary>
    private Dictionary<string, GameSuitItemModel> mSuitItems;

    /// <summary>
    /// At most one score entry per scene; setModelItem and setModelWithoutItem create or update
    /// these entries.
    /// </summary>
    private Dictionary<GameSceneNames, GameSceneScore> mSceneScores;

    public static GameScoreManager SharedScore
    {
        get
        {
            if (mSharedInstance == null)
            {
                mSharedInstance = new GameScoreManager();
				// Init runs before the instance is returned, so callers of SharedScore see the
				// tables already loaded.
				mSharedInstance.Init();
            }
            return mSharedInstance;
        }
    }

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
        // An empty path is only logged; loading still goes on.
        if (string.IsNullOrEmpty(pPath))
        {
            Debug.LogError("score config file path is empty");
        }
		
		Debug.Log("pPath: " + pPath);
		
		string file = Resources.Load(pPath).ToString();

        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(file);

        System.Xml.XmlElement rootNode = doc.DocumentElement;

        // Expects a score_config root with categorys/category nodes carrying scene_name,
        // category_name and score attributes; a missing attribute or a non-integer score throws.
        System.Xml.XmlNodeList categoryXmlNodeList = rootNode.SelectNodes("/score_config/categorys/category");
        foreach (System.Xml.XmlNode categoryNode in categoryXmlNodeList)
        {
            string sceneName = categoryNode.Attributes["scene_name"].Value;
            string categoryName = categoryNode.Attributes["category_name"].Value;
            int score = int.Parse(categoryNode.Attributes["score"].Value);
            GameCategoryModel model = new GameCategoryModel(sceneName, categoryName, score);
            mCategorys.Add(categoryName, model);
        }

        categoryXmlNodeList = rootNode.SelectNodes("/score_config/suits/suit");
        foreach (System.Xml.XmlNode suitNode in categoryXmlNodeList)
        {
            string sceneName = suitNode.Attributes["scene_name"].Value;
            string suitName = suitNode.Attributes["suit_name"].Value;
            int score = int.Parse(suitNode.Attributes["score"].Value);
            int limit = int.Parse(suitNode.Attributes["limit"].Value);
            mSuits.Add(suitName, new GameSuitModel(sceneName, suitName, score, limit));

            // Each item copies its suit's scene, score and limit, so a suit tally can read them
            // from any one of its items.
            System.Xml.XmlNodeList itemXmlNodeList = suitNode.SelectNodes("item");
            foreach (System.Xml.XmlNode itemNode in itemXmlNodeList)
            {
                string itemName = itemNode.Attributes["model_item"].Value;
                string categoryName = itemNode.Attributes["category_name"].Value;
                // A category missing from the table is only logged; the item is still added.
                if (!mCategorys.ContainsKey(categoryName))
                {
                    Debug.LogError(itemName + " has no appropriate category");
                }             
                GameSuitItemModel itemModel = new GameSuitItemModel(sceneName, suitName, score, limit, itemName);
                // A duplicate item name is logged, and then Add throws.
                if (mSuitItems.ContainsKey(itemName))
                {
                    Debug.LogError(itemName);
                }             
                mSuitItems.Add(itemName, itemModel);
            }
        }
    }    

    public int SceneScore(GameSceneNames pGameScemeName)
    {
        // Keys are collected first because removing from a Dictionary while enumerating it throws.
        List<GameSceneNames> sceneNameList = new List<GameSceneNames>();
        foreach(KeyValuePair<GameSceneNames, GameSceneScore> pair in mSceneScores)
        {
            // Item-built entries are dropped so that items no longer worn do not linger. An entry
            // that gained items is dropped too, along with any fixed score set for it.
            if(pair.Value.hasItem)
            {
                sceneNameList.Add(pair.Key);
            }
        }

        foreach(GameSceneNames sceneName in sceneNameList)
        {
            mSceneScores.Remove(sceneName);
        }
        
        // Re-registers the current style item of each dressed category; categories without current
        // item data are skipped.
        foreach(KeyValuePair<string, SkinnedMeshRenderer> pair in mDressController.mDressedSytleItemLinkedRenderers)
        {
			string lCategory = pair.Key;
			TallenorDressStyleCategoryItemData lStyleCategoryItemData = mDressController.CurrStyleItemData(lCategory);
			if(lStyleCategoryItemData != null)
			{
				setModelItem(lStyleCategoryItemData);
			}
        }
        
        // A scene with no entry, for example when nothing dressed maps to it, scores 0.
        if (mSceneScores.ContainsKey(pGameScemeName))
        {
            return mSceneScores[pGameScemeName].GetSceneScore(mCategorys, mSuits, mSuitItems);
        }
        
        return 0;
    }

    /// <summary>
    /// Does the same rebuild as SceneScore, then sums every remaining entry, fixed-score ones
    /// included.
    /// </summary>
    public int TotalScore()
    {
        List<GameSceneNames> sceneNameList = new List<GameSceneNames>();
        foreach (KeyValuePair<GameSceneNames, GameSceneScore> pair in mSceneScores)
        {
            if (pair.Value.hasItem)
            {
                sceneNameList.Add(pair.Key);
            }
        }

        foreach (GameSceneNames sceneName in sceneNameList)
        {
            mSceneScores.Remove(sceneName);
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
    
    private bool setModelItem(TallenorDressStyleCategoryItemData pStyleCategoryItemData)
    {
        string categoryName = pStyleCategoryItemData.StyleItemInfo.category;
        string itemName = pStyleCategoryItemData.linkedModelItemInfo.name;
        GameSceneNames sceneName = GameSceneNames.None;

        if (mCategorys.ContainsKey(categoryName))
        {
            sceneName = StringToGameSceneNames(mCategorys[categoryName].SceneName);
        }

        // A category missing from the config, or one whose scene_name is neither dressup nor
        // makeup, maps to None, and the item is ignored with false.
        if (sceneName == GameSceneNames.None)
        {
            return false;
        }

        // Both names go through the deduplicating setters, so registering the same item again
        // leaves the lists unchanged.
        if (mSceneScores.ContainsKey(sceneName))
        {
            mSceneScores[sceneName].AddSceneCategary = categoryName;
            mSceneScores[sceneName].AddSceneItem = itemName;
        }
        else
        {
            GameSceneScore model = new GameSceneScore(sceneName, 0);
            model.AddSceneCategary = categoryName;
            model.AddSceneItem = itemName;
            mSceneScores.Add(sceneName, model);
        }

        return true;
    }

    /// <summary>
    /// Sets a fixed score for a scene; it counts only while that scene has no categories or items.
    /// </summary>
    public void setModelWithoutItem(GameSceneNames pSceneName, int pScore)
    {
        if (mSceneScores.ContainsKey(pSceneName))
        {
            mSceneScores[pSceneName].SceneScore = pScore;
        }
        else
        {
            mSceneScores.Add(pSceneName, new GameSceneScore(pSceneName, pScore));
        }
    }

    /// <summary>
    /// Exact, case-sensitive match; any other string gives None.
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
