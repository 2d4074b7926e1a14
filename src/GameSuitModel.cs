/*
 * Read-only suit rule from the score config: scene, suit name, bonus score, and the number of
 * items needed to earn it. GameSuitItemModel adds the item name and carries the suit's values, so
 * GameSceneScore can read a suit's Limit and Score from any one of its items.
 */
using UnityEngine;

public class GameSuitModel
{
        protected string mSceneName;
        protected string mSuitName;
        protected int mScore;
        protected int mLimit;

        public GameSuitModel(string pSceneName, string pSuitName,int pScore, int pLimit)
        {
            mSceneName = pSceneName;
            mSuitName = pSuitName;
            mScore = pScore;
            mLimit = pLimit;
        }

        public string SceneName
        {
            get
            {
                return mSceneName;
            }
        }

        public string SuitName
        {
            get
            {
                return mSuitName;
            }
        }

        public int Score
        {
            get
            {
                return mScore;
            }
        }

        /// <summary>
        /// Minimum count of worn items from the suit before Score is awarded; a limit of 1 or less
        /// awards it as soon as one item is counted.
        /// </summary>
        public int Limit
        {
            get
            {
                return mLimit;
            }
        }
}

public class GameSuitItemModel : GameSuitModel
{
    private string mItemName;

    public GameSuitItemModel(string pSceneName, string pSuitName, int pScore, int pLimit, string pItemName)
        : base(pSceneName, pSuitName, pScore, pLimit)
    {
        mSceneName = pSceneName;
        mSuitName = pSuitName;
        mScore = pScore;
        mLimit = pLimit;
        mItemName = pItemName;
    }

    public string ItemName
    {
        get
        {
            return mItemName;
        }
    }
}
