// Stand-in for iTween (tweening library): MoveTo and ScaleFrom tweens as components run on the frame loop.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One tween on its GameObject: eases from the start value to the target over "time", lands exactly on the
/// target and removes itself.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutCubic, easeOutExpo, easeOutBounce, easeOutBack, easeInOutElastic }

    private bool mScale;
    private bool mIsLocal;
    private bool mIgnoreTimeScale;
    private bool mRunning;
    private float mTime;
    private float mElapsed;
    private EaseType mEase;
    private Vector3 mFrom;
    private Vector3 mTo;

    public static Hashtable Hash(params object[] pArgs)
    {
        Hashtable tHash = new Hashtable(pArgs.Length / 2);
        // An odd argument count drops the last key here, whereas iTween logs an error and returns
        // null.
        for (int i = 0; i + 1 < pArgs.Length; i += 2)
        {
            tHash[pArgs[i]] = pArgs[i + 1];
        }
        return tHash;
    }

    public static void MoveTo(GameObject pTarget, Hashtable pArgs)
    {
        Launch(pTarget, pArgs, false, (Vector3)pArgs["position"]);
    }

    /// <summary>
    /// The object jumps to "scale" now and tweens back to its current local scale.
    /// </summary>
    public static void ScaleFrom(GameObject pTarget, Hashtable pArgs)
    {
        Vector3 tTo = pTarget.transform.localScale;
        pTarget.transform.localScale = (Vector3)pArgs["scale"];
        Launch(pTarget, pArgs, true, tTo);
    }

    static void Launch(GameObject pTarget, Hashtable pArgs, bool pScale, Vector3 pTo)
    {
        iTween tTween = pTarget.AddComponent<iTween>();
        tTween.mScale = pScale;
        tTween.mTo = pTo;
        // Only the keys read here count. Others iTween supports, such as "delay" or "oncomplete",
        // are ignored by this stub.
        tTween.mTime = pArgs.ContainsKey("time") ? Convert.ToSingle(pArgs["time"]) : 1f;
        tTween.mIsLocal = pArgs["islocal"] is bool tLocal && tLocal;
        tTween.mIgnoreTimeScale = pArgs["ignoretimescale"] is bool tIgnore && tIgnore;
        // An "easetype" given as a name string falls back to easeOutExpo here, while iTween also
        // accepts the ease's name.
        tTween.mEase = pArgs["easetype"] is EaseType tEase ? tEase : EaseType.easeOutExpo;
    }

    void Update()
    {
        mElapsed += mIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!mRunning)
        {
            mRunning = true;
            foreach (iTween tOther in GetComponents<iTween>())
            {
                if (tOther != this && tOther.mRunning && tOther.mScale == mScale)
                {
                    Destroy(tOther);
                }
            }
            mFrom = mScale ? transform.localScale : mIsLocal ? transform.localPosition : transform.position;
        }
        float tRatio = mTime > 0f ? Mathf.Clamp01(mElapsed / mTime) : 1f;
        Vector3 tValue = tRatio >= 1f ? mTo : mFrom + (mTo - mFrom) * Ease(mEase, tRatio);
        if (mScale)
        {
            transform.localScale = tValue;
        }
        else if (mIsLocal)
        {
            transform.localPosition = tValue;
        }
        else
        {
            transform.position = tValue;
        }
        if (tRatio >= 1f)
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Robert Penner's easing equations, as the fraction of the way done at pT (0..1).
    /// </summary>
    static float Ease(EaseType pType, float pT)
    {
        switch (pType)
        {
            case EaseType.easeOutCubic:
                pT -= 1f;
                return pT * pT * pT + 1f;
            case EaseType.easeOutExpo:
                return 1f - Mathf.Pow(2f, -10f * pT);
            case EaseType.easeOutBack:
                pT -= 1f;
                return pT * pT * (2.70158f * pT + 1.70158f) + 1f;
            case EaseType.easeOutBounce:
                if (pT < 1f / 2.75f)
                {
                    return 7.5625f * pT * pT;
                }
                if (pT < 2f / 2.75f)
                {
                    pT -= 1.5f / 2.75f;
                    return 7.5625f * pT * pT + 0.75f;
                }
                if (pT < 2.5f / 2.75f)
                {
                    pT -= 2.25f / 2.75f;
                    return 7.5625f * pT * pT + 0.9375f;
                }
                pT -= 2.625f / 2.75f;
                return 7.5625f * pT * pT + 0.984375f;
            case EaseType.easeInOutElastic:
                if (pT <= 0f || pT >= 1f)
                {
                    return pT;
                }
                const float tPeriod = 0.45f;
                pT = pT * 2f - 1f;
                float tWave = Mathf.Sin((pT - tPeriod / 4f) * 2f * Mathf.PI / tPeriod);
                return pT < 0f ? -0.5f * Mathf.Pow(2f, 10f * pT) * tWave : 0.5f * Mathf.Pow(2f, -10f * pT) * tWave + 1f;
            default:
                return pT;
        }
    }
}
