using UnityEngine;

namespace TallenorCommon.MakeupSalon
{
    /// <summary>
    /// The paint colour source, taken over the whole canvas or inside each brush stamp.
    /// </summary>
    public class TallenorMakeupPattern
    {
        public enum FillMode
        {
            CanvasArea,
            BrushArea,
        }

        public TallenorMakeupPattern(Texture2D pPattern, FillMode pFillMode)
        {
            mTexture = new TallenorMakeupMask(pPattern);
            mFillMode = pFillMode;
        }

        /// <summary>
        /// The colour for a pixel at pCanvasUV on the canvas and pBrushUV inside the stamp.
        /// </summary>
        internal Color Sample(Vector2 pCanvasUV, Vector2 pBrushUV)
        {
            Vector2 tUV = mFillMode == FillMode.BrushArea ? pBrushUV : pCanvasUV;
            return mTexture.Sample(tUV.x, tUV.y);
        }

        TallenorMakeupMask mTexture;
        FillMode mFillMode;
    }
}
