using UnityEngine;

namespace TallenorCommon.MakeupSalon
{
    /// <summary>
    /// A brush stamp Size pixels wide shaped by its mask's alpha; without a mask it is a solid disc.
    /// </summary>
    public class TallenorMakeupBrush
    {
        public TallenorMakeupBrush(Texture2D pMask)
        {
            mHasMask = pMask != null;
            mMask = new TallenorMakeupMask(pMask);
            Size = MaskWidth;
        }

        public float Size;

        public int MaskWidth
        {
            get
            {
                return mMask.Width;
            }
        }

        /// <summary>
        /// The brush strength at (pU, pV) in 0..1 inside the stamp.
        /// </summary>
        internal float Alpha(float pU, float pV)
        {
            if (mHasMask)
            {
                return mMask.Sample(pU, pV).a;
            }

            float tX = pU - 0.5f;
            float tY = pV - 0.5f;
            return tX * tX + tY * tY <= 0.25f ? 1f : 0f;
        }

        TallenorMakeupMask mMask;
        bool mHasMask;
    }
}
