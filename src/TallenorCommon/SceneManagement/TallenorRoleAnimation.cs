using UnityEngine;
using System.Collections.Generic;

namespace TallenorCommon.SceneManagement
{
    /// <summary>
    /// One animation clip of a role, by name.
    /// </summary>
    public class TallenorRoleAnimData
    {
        public TallenorRoleAnimData(string pAnimName)
        {
            AnimName = pAnimName;
        }

        public string AnimName { get; private set; }
    }

    /// <summary>
    /// The clips an idle player picks from.
    /// </summary>
    public class TallenorRoleIdleAnimationPlayerData
    {
        public List<TallenorRoleAnimData> animDatas = new List<TallenorRoleAnimData>();

        public TallenorRoleIdleAnimationPlayerData(params string[] pAnimNames)
        {
            foreach (string tName in pAnimNames)
            {
                animDatas.Add(new TallenorRoleAnimData(tName));
            }
        }
    }

    /// <summary>
    /// While enabled, starts another of its clips each time the role's animation stops.
    /// </summary>
    public class TallenorRoleIdleAnimationPlayer : MonoBehaviour
    {
        private TallenorRoleIdleAnimationPlayerData mAnimDatas;
        private bool mIsRandom;
        private int mAnimIndex;

        /// <summary>
        /// pPlayNow starts a clip at once instead of waiting for the current one to end; pIsRandom
        /// picks clips at random instead of in turn.
        /// </summary>
        public void UpdateAnimationDatas(TallenorRoleIdleAnimationPlayerData pAnimDatas, bool pPlayNow, bool pIsRandom)
        {
            mAnimDatas = pAnimDatas;
            mIsRandom = pIsRandom;
            mAnimIndex = 0;
            if (pPlayNow)
            {
                PlayNextAnimation();
            }
        }

        public void StopAnimation()
        {
            Animation tAnimation = GetComponent<Animation>();
            if (tAnimation != null)
            {
                tAnimation.Stop();
            }
        }

        void Update()
        {
            Animation tAnimation = GetComponent<Animation>();
            if (tAnimation != null && !tAnimation.isPlaying)
            {
                PlayNextAnimation();
            }
        }

        private void PlayNextAnimation()
        {
            Animation tAnimation = GetComponent<Animation>();
            if (tAnimation == null || mAnimDatas == null || mAnimDatas.animDatas.Count == 0)
            {
                return;
            }
            int tCount = mAnimDatas.animDatas.Count;
            int tIndex = mIsRandom ? Random.Range(0, tCount) : mAnimIndex++ % tCount;
            tAnimation.Play(mAnimDatas.animDatas[tIndex].AnimName);
        }
    }

    /// <summary>
    /// A role that plays animation flows: its object and its Animation. The root bone name is the
    /// bone its flows are laid out from.
    /// </summary>
    public class TallenorAnimationFlowRole
    {
        public TallenorAnimationFlowRole(GameObject pRoleObject, string pRootBoneName)
        {
            RoleObject = pRoleObject;
            RoleAnimation = pRoleObject.GetComponent<Animation>();
        }

        public GameObject RoleObject { get; private set; }
        public Animation RoleAnimation { get; private set; }
    }
}
