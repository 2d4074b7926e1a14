/*
 * Defines the makeup steps and the per-step data the makeup controller uses; SetMakeupData reads
 * layerId, brushMask, canvasMask, patternMask and patternFillMode from a MakeupStepData.
 * GameMakeupDataManager is a lazily created single instance: SharedManager builds it on first
 * access and returns that same object afterward.
 */
using UnityEngine;
using TallenorCommon.MakeupSalon;

public enum MakeupStepType
{
    Cleanser,
    WhiteningMask,
    Eye_BlueEyeshadow,
    Eye_BrownEyeshadow,
    Mouth_IceTribe_BeacahNude,
    Mouth_IceTribe_DarkMauve,
    Mouth_Punk_RuddyBlack,
    Mouth_Ghost_WhitePinkish,
    Mouth_Ghost_RuddyBlack,
    Mouth_Zombi_MudGreen,
    Mouth_Zombi_MossGreen,
}

public class MakeupStepData
{
    public MakeupStepType stepType;
    public string stepName;

    public int layerId;

    public Texture2D brushMask;
    public Texture2D eraseMask;

    public Texture2D canvasMask;

    public Texture2D patternMask;

    public TallenorMakeupPattern.FillMode patternFillMode;
}

public class GameMakeupDataManager
{
    public static GameMakeupDataManager SharedManager
    {
        get
        {
            if (mSharedManager == null)
            {
                mSharedManager = new GameMakeupDataManager();
            }
            return mSharedManager;
        }
    }

    static GameMakeupDataManager mSharedManager = null;
}
