using UnityEngine;

namespace TallenorCommon.MakeupSalon
{
    /// <summary>
    /// A brush stamp Size pixels wide shaped by its mask's alpha; without a mask it is a solid square.
    /// </summary>
    public class TallenorMakeupBrush
    {
        public TallenorMakeupBrush(Texture2D pMask)
        {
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
            return mMask.Sample(pU, pV).a;
        }

        TallenorMakeupMask mMask;
    }
}
