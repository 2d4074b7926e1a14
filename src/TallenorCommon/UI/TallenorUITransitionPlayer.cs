using UnityEngine;

namespace TallenorCommon.GlobalCommon
{
    /// <summary>
    /// Shows and hides its object by playing the named clips on its Animation. Without the
    /// clip or the Animation the state changes at once.
    /// </summary>
    public class TallenorUITransitionPlayer : MonoBehaviour
    {
        public string appearAnimationClip;
        public string disappearAnimationClip;

        bool mIsShowed = false;
        bool mIsHided = true;
        bool mIsAppearing = false;
        string mPlayingClip;

        public bool IsShowed
        {
            get { return mIsShowed; }
        }

        public bool IsHided
        {
            get { return mIsHided; }
        }

        public void Appear()
        {
            PlayTransition(true, appearAnimationClip);
        }

        public void Disappear()
        {
            PlayTransition(false, disappearAnimationClip);
        }

        void PlayTransition(bool pAppear, string pClipName)
        {
            mIsShowed = false;
            mIsHided = false;
            mIsAppearing = pAppear;
            mPlayingClip = null;

            Animation tAnim = GetComponent<Animation>();
            if (tAnim != null && !string.IsNullOrEmpty(pClipName) && tAnim.GetClip(pClipName) != null)
            {
                mPlayingClip = pClipName;
                tAnim.Play(pClipName);
            }
            else
            {
                FinishTransition();
            }
        }

        void FinishTransition()
        {
            mPlayingClip = null;
            mIsShowed = mIsAppearing;
            mIsHided = !mIsAppearing;
        }

        void Update()
        {
            if (mPlayingClip == null)
            {
                return;
            }
            Animation tAnim = GetComponent<Animation>();
            if (tAnim == null || !tAnim.IsPlaying(mPlayingClip))
            {
                FinishTransition();
            }
        }
    }
}
