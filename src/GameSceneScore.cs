/*
 * Collects, for one scene, the category names and item names currently worn, then turns them into
 * a score. GetSceneScore first sums category scores, checking dress, hair and shoes against the
 * character's rendered textures. It then counts worn items per suit and adds each suit's bonus
 * once enough of its items are present. When no category or item was ever added, the score given
 * to the constructor or the SceneScore setter is returned unchanged. GameSuitNum is the per-suit
 * tally, which is rebuilt on every call.
 */
using UnityEngine;
using System.Collections.Generic;
using TallenorCommon.DressOrganization;
using TallenorCommon.MakeupSalon;

public class GameSceneScore
{
    private GameSceneNames mSceneName;
    private int mSceneScore;
    private List<string> mSceneCategory;
    private List<string> mSceneItem;
    /// <summary>
    /// Per-suit tallies; they hold meaningful data only after a GetSceneScore call, which clears
    /// and refills them.
    /// </summary>
    private List<GameSuitNum> mSuitNum;

    public GameSceneScore(GameSceneNames pSceneName, int pSceneScore = 0)
    {
        mSceneName = pSceneName;
        mSceneScore = pSceneScore;
        mSceneCategory = new List<string>();
        mSceneItem = new List<string>();
        mSuitNum = new List<GameSuitNum>();
    }

    /// <summary>
    /// Write-only add: a name already present is ignored, so the list stays unique however often
    /// the same category is set.
    /// </summary>
    public string AddSceneCategary
    {
        set
        {
            if (!mSceneCategory.Contains(value))
            {
                mSceneCategory.Add(value);
            }
        }
    }

    /// <summary>
    /// Same set-like add as AddSceneCategary, for the item names used to tally suits.
    /// </summary>
    public string AddSceneItem
    {
        set
        {
            if (!mSceneItem.Contains(value))
            {
                mSceneItem.Add(value);
            }
        }
    }

    public int GetSceneScore(Dictionary<string, GameCategoryModel> pCategorys, Dictionary<string, GameSuitModel> pSuits, Dictionary<string, GameSuitItemModel> pSuitItems)
    {
        // Scenes registered only with a fixed score have both lists empty and keep that score;
        // this is how a value from setModelWithoutItem reaches the caller.
        if ((mSceneCategory.Count == 0)&&(mSceneItem.Count == 0))
        {
            return mSceneScore;
        }

        // Reset before summing so a repeated call does not add onto the last result or suit counts.
        mSceneScore = 0;
        mSuitNum.Clear();
        
        // Renderers are gathered once from the scene character, then searched by name for each
        // category.
        SkinnedMeshRenderer[] bodyRenders = GameMainController.SharedController.SceneCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (string category in mSceneCategory)
        {
            if (pCategorys.ContainsKey(category))
            {
                // Categories other than these three add their configured score directly, with no
                // texture check.
                if (category != "dress" && category != "hair" && category != "shoes")
                {
                    mSceneScore += pCategorys[category].Score;
                }
                else
                {
                    foreach (SkinnedMeshRenderer render in bodyRenders)
                    {
                        // Only the first renderer whose name contains the category is scored,
                        // because the break stops the search; a category with no matching renderer
                        // adds nothing.
                        if (render.name.Contains(category))
                        {
                            int addScore = 0;
                            // Precondition: the current player's designDresses has an entry for
                            // this category that is at least three characters long; its last three
                            // characters are compared with the worn texture name.
                            string designItemName = GameData.SharedData.CurrentPlayerDatas(GameData.SharedData.CurrentPlayerType).designDresses[category];
                            designItemName = designItemName.Substring(designItemName.Length - 3);
                            bool scoreFlag = render.sharedMaterial.mainTexture.name.Contains(designItemName);
                            Debug.LogWarning(render.sharedMaterial.mainTexture.name + " -- " + designItemName);
                            switch (category)
                            {
                                case "dress":
                                    addScore = 50;
                                    break;
                                case "hair":
                                    addScore = 30;
                                    break;
                                case "shoes":
                                    addScore = 20;
                                    break;
                                default:
                                    break;
                            }
                            // A texture matching the design earns the configured score; otherwise
                            // the fixed fallback applies. Example: hair configured at 80 adds 80
                            // on a match and 30 without one.
                            addScore = scoreFlag ? pCategorys[category].Score : addScore;
                            mSceneScore += addScore;
                            break;
                        }
                    }
                }
                Debug.LogWarning(category + "  name " + mSceneScore);
            }
        }
        foreach (string item in mSceneItem)
        {
            if (pSuitItems.ContainsKey(item))
            {
                // Items missing from the suit-item table are skipped. For a known item, the tally
                // of its suit is incremented, or a new tally starting at 1 is created.
                int has = 0;
                foreach (GameSuitNum suitNum in mSuitNum)
                {
                    if (suitNum.name == pSuitItems[item].SuitName)
                    {
                        suitNum.count += 1;
                        has++;
                    }
                }
                if(0 == has)
                {
                    mSuitNum.Add(new GameSuitNum(pSuitItems[item].SuitName, pSuitItems[item]));
                }
                Debug.LogWarning(item + "  name " + mSceneScore);
            }
        }
        foreach (GameSuitNum suitNum in mSuitNum)
        {
            // The bonus is added once per suit. Example: a suit with limit 3 and score 100 adds
            // 100 when three or more of its items are worn, and nothing for two.
            if (suitNum.count >= suitNum.model.Limit)
            {
                mSceneScore += suitNum.model.Score;
            }
            Debug.LogWarning(suitNum.name + "  name " + mSceneScore);

        }
        return mSceneScore;
    }

    public GameSceneNames SceneName
    {
        get
        {
            return mSceneName;
        }
    }

    /// <summary>
    /// Affects the result only while both lists are empty; otherwise GetSceneScore overwrites it.
    /// </summary>
    public int SceneScore
    {
        set
        {
            mSceneScore = value;
        }
    }

    /// <summary>
    /// True once any item name was added; GameScoreManager uses it to tell item-built scene entries
    /// from fixed-score ones.
    /// </summary>
    public bool hasItem
    {
        get { return (mSceneItem.Count > 0) ? true : false; }
    }
}

/// <summary>
/// Tally of worn items for one suit; model is the first GameSuitItemModel seen for that suit and
/// supplies Limit and Score.
/// </summary>
public class GameSuitNum
{
    public string name;
    public GameSuitModel model;
    public int count;

    public GameSuitNum(string pName, GameSuitModel pModel)
    {
        name = pName;
        model = pModel;
        count = 1;
    }
}
