using UnityEngine;

namespace TallenorCommon.MakeupSalon
{
    /// <summary>
    /// A mask texture sampled by normalized coordinates; a null texture reads as opaque white.
    /// </summary>
    public class TallenorMakeupMask
    {
        public TallenorMakeupMask(Texture2D pMask)
        {
            if (pMask != null)
            {
                mWidth = pMask.width;
                mHeight = pMask.height;
                mPixels = pMask.GetPixels();
            }
        }

        internal int Width
        {
            get
            {
                return mWidth;
            }
        }

        /// <summary>
        /// The nearest pixel at (pU, pV) in 0..1, (0, 0) being the bottom-left pixel.
        /// </summary>
        internal Color Sample(float pU, float pV)
        {
            if (mPixels == null)
            {
                return Color.white;
            }

            int tX = Mathf.Clamp(Mathf.FloorToInt(pU * mWidth), 0, mWidth - 1);
            int tY = Mathf.Clamp(Mathf.FloorToInt(pV * mHeight), 0, mHeight - 1);
            return mPixels[tY * mWidth + tX];
        }

        Color[] mPixels;
        int mWidth;
        int mHeight;
    }
}
