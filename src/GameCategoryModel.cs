/*
 * Holds one category row from the score config: the scene it belongs to, the category name and its
 * score. GameScoreManager builds one per category node and keys them by category name. It reads
 * SceneName to route dressed items to a scene, and GameSceneScore reads Score. StyleName is empty
 * unless a caller supplies it, and the score loader passes none.
 */
using UnityEngine;

//category_score模型
public class GameCategoryModel
{
        private string mSceneName;
        private string mCategoryName;
        private int mScore;
        private string mStyleName;

        public GameCategoryModel(string pSceneName, string pCategoryName, int pScore, string pStyleName = "")
        {
                mSceneName = pSceneName;
                mCategoryName = pCategoryName;
                mScore = pScore;
                mStyleName = pStyleName;
        }

        public string SceneName
        {
            get
            {
                return mSceneName;
            }
        }

        public string CategoryName
        {
            get
            {
                return mCategoryName;
            }
        }

        public int Score
        {
            get
            {
                return mScore;
            }
        }

        public string StyleName
        {
            get
            {
                return mStyleName;
            }
        }
}
