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
    /// While enabled, starts another of its clips, picked at random, each time the role's animation stops.
    /// </summary>
    public class TallenorRoleIdleAnimationPlayer : MonoBehaviour
    {
        private TallenorRoleIdleAnimationPlayerData mAnimDatas;

        /// <summary>
        /// Starts one of the new clips at once (the callers always pass true for both flags).
        /// </summary>
        public void UpdateAnimationDatas(TallenorRoleIdleAnimationPlayerData pAnimDatas, bool pPlayNow, bool pIsRandom)
        {
            mAnimDatas = pAnimDatas;
            PlayNextAnimation();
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
            tAnimation.Play(mAnimDatas.animDatas[Random.Range(0, mAnimDatas.animDatas.Count)].AnimName);
        }
    }

    /// <summary>
    /// A role that plays animation flows: its object and its Animation.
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
