/*
 * Tracks whether its object is shown or hidden and whether a transition clip is still running.
 * Appear and Disappear set the target state and start the clip. Update clears the clip once it
 * stops, and only then do IsShowed and IsHided report the new state. Both are false while a clip
 * plays.
 */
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

        /// <summary>
        /// A new player reports hidden before any call.
        /// </summary>
        bool mIsAppearing = false;
        string mPlayingClip;

        public bool IsShowed
        {
            get { return mPlayingClip == null && mIsAppearing; }
        }

        public bool IsHided
        {
            get { return mPlayingClip == null && !mIsAppearing; }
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
            mIsAppearing = pAppear;
            // Cleared first so a call that interrupts a running transition no longer waits on the
            // earlier clip.
            mPlayingClip = null;

            Animation tAnim = GetComponent<Animation>();
            if (tAnim != null && !string.IsNullOrEmpty(pClipName) && tAnim.GetClip(pClipName) != null)
            {
                mPlayingClip = pClipName;
                tAnim.Play(pClipName);
            }
        }

        void Update()
        {
            Animation tAnim = GetComponent<Animation>();
            // Also ends the wait if the Animation is removed, so neither state stays false for
            // good.
            if (mPlayingClip != null && (tAnim == null || !tAnim.IsPlaying(mPlayingClip)))
            {
                mPlayingClip = null;
            }
        }
    }
}
