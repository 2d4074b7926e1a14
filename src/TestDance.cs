/*
 * Runs a test dance round. Start finds the score labels and the two dance buttons, hides the
 * buttons, subscribes to DanceSceneButton.sendScore and loads dance data from a local JSON file.
 * Once the callback has stored non-empty data, a coroutine started every frame shows and positions
 * the buttons whose ShowTime equals a frame counter. Each reported score goes to the player label
 * unchanged and to the two dancer labels with random variation.
 */
using UnityEngine;
using System.Collections;
using System;
using TallenorCommon.EmbeddedAdvertising;

public class TestDance : MonoBehaviour
{
    private TallenorDanceButtonIndexData mDanceIndexData;
    private int mCurDanceTime = 0;
    private GameObject mDanceClick = null; // dance click button
    private GameObject mDanceDoubleClick = null; // dance double click button
    private Transform mUIRootTrans = null; // UI Root Transform
    private float mTallenorScore = 0;
    private float mDancer1Score = 0;
    private float mDancer2Score = 0;
    private UILabel mTallenorScoreLabel;
    private UILabel mDancer1ScoreLabel;
    private UILabel mDancer2ScoreLabel;
    // Use this for initialization
    void Start()
    {
        // Start requires the tagged root, the three named labels and the two tagged buttons to
        // exist and be active; GameObject.Find returns null otherwise.
        mUIRootTrans = GameObject.FindGameObjectWithTag("UI_Root").transform;
        // get label
        mTallenorScoreLabel = GameObject.Find("Label - Tallenor - Score").GetComponent<UILabel>();
        mDancer1ScoreLabel = GameObject.Find("Label - Dancer1 - Score").GetComponent<UILabel>();
        mDancer2ScoreLabel = GameObject.Find("Label - Dancer2 - Score").GetComponent<UILabel>();
        // set label text
        mTallenorScoreLabel.text = mTallenorScore.ToString();
        mDancer1ScoreLabel.text = mDancer1Score.ToString();
        mDancer2ScoreLabel.text = mDancer2Score.ToString();

        mDanceClick = GameObject.FindGameObjectWithTag("DanceClick");
        mDanceDoubleClick = GameObject.FindGameObjectWithTag("DanceDoubleClick");
        // add score to Player
        DanceSceneButton.sendScore += addScore;
        // set button show or hide
        mDanceClick.SetActive(false);
        mDanceDoubleClick.SetActive(false);


        // test begin
        TallenorDanceDataManager danceDataMgr = new TallenorDanceDataManager();
        string tmpAssetPathRelative = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/") + 1);
        string tmpDanceDataPath = "file://" + tmpAssetPathRelative + "Assets/TallenorCommon/EmbeddedAdvertising/Test/dance.json";
        StartCoroutine(danceDataMgr.DownloadDanceData(tmpDanceDataPath, DanceDataDownloadFinished));
        // test end
    }

    // Update is called once per frame
    void Update()
    {
        // A new coroutine starts every frame; each one checks the data at the end of that frame
        // and advances mCurDanceTime by one, so ShowTime counts frames from when the data arrived.
        StartCoroutine (DanceTimeShowButton ());
    }

    void OnDestroy()
    {
        // Removes the handler added in Start, so the static event stops calling into a destroyed
        // object.
        DanceSceneButton.sendScore -= addScore;
    }

    // add score to tallenor // test
    private void addScore(int pScore, bool pCanClick)
    {
        mTallenorScore += pScore;
        mTallenorScoreLabel.text = mTallenorScore.ToString();
        // += binds last, so a first random draw decides whether anything is added and a separate
        // second draw gives the amount. With pScore 1 and a first draw of -1.5, the sum is -0.5
        // and 0 is added.
        mDancer1Score += pScore + UnityEngine.Random.Range(-2.0f, 2.0f) > 0 ? pScore + UnityEngine.Random.Range(-2.0f, 2.0f) : 0;
        mDancer1ScoreLabel.text = mDancer1Score.ToString();
        mDancer2Score += pScore + UnityEngine.Random.Range(-2.0f, 1.0f) > 0 ? pScore + UnityEngine.Random.Range(-2.0f, 1.0f) : 0;
        mDancer2ScoreLabel.text = mDancer2Score.ToString();
    }
    // dance sound -> show or hide button  
    IEnumerator DanceTimeShowButton ()
    {
        yield return new WaitForEndOfFrame();

        if (mDanceIndexData == null)
        {
            yield break;
        }
        
        // Every entry whose ShowTime equals the counter is handled, so several entries can fire on
        // the same frame.
        foreach (var daData in mDanceIndexData.AppDatas)
        {
            if (daData.ShowTime == mCurDanceTime)
            {
                // one button
                if (daData.oneButtonClickDatas != null)
                {
                    mDanceClick.SetActive(true);
                    // The same button component is re-initialised for each entry, so the position
                    // of the last entry is the one that remains.
                    foreach (var oneData in daData.oneButtonClickDatas)
                    {
                        var danceSceneButton = mDanceClick.GetComponent<DanceSceneButtonClick>();
                        danceSceneButton.Init();
                        danceSceneButton.SetButtonPosition(oneData, true);
                    }
                }

                if (daData.twoButtonClickDatas != null)
                {
                    mDanceDoubleClick.SetActive(true);
                    foreach (var twoData in daData.twoButtonClickDatas)
                    {
                        var danceSceneButton = mDanceDoubleClick.GetComponent<DanceSceneButtonDoubleClick>();
                        danceSceneButton.init();
                        danceSceneButton.setButtonPosition(twoData, true);
                    }
                }
            }
        }
        // increment sound time
        mCurDanceTime++;
    }

    #region Utility Methods
    /// <summary>
    /// Rejects null or empty data, which leaves mDanceIndexData null, so every DanceTimeShowButton
    /// run exits early and the counter stays at 0.
    /// </summary>
    private void DanceDataDownloadFinished(TallenorDanceButtonIndexData pIndexData)
    {
        if (pIndexData == null)
        {
            Debug.LogWarning(GetType() + "->DanceDataDownloadFinished: index data download failed.");
            return;
        }

        if (pIndexData.AppDatas == null || pIndexData.AppDatas.Length <= 0)
        {
            Debug.LogWarning(GetType() + "->DanceDataDownloadFinished: can NOT get app datas.");
            return;
        }

        mDanceIndexData = pIndexData;
        
    }
    #endregion
}
