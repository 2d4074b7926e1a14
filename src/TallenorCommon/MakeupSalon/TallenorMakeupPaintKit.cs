/*
 * Paints brush strokes into per-layer colour arrays and rebuilds the target texture from them. The
 * constructor snapshots the texture's pixels as the base. Paint turns a UV into texel coordinates
 * and calls Stamp along the stroke. Stamp blends into the current layer and grows a dirty
 * rectangle, and Composite re-blends that rectangle from the base and every layer. The brush,
 * mask, pattern and erase flag are read at each stamp, so they can change between calls.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TallenorCommon.MakeupSalon
{
    /// <summary>
    /// Paints on canvas layers over the target's main texture. A private copy of the base pixels is kept;
    /// the composite of the base and the layers in layer order is written into the main texture itself.
    /// </summary>
    public class TallenorMakeupPaintKit
    {
        public TallenorMakeupPaintKit(GameObject pTarget)
        {
            Renderer tRenderer = pTarget != null ? pTarget.GetComponent<Renderer>() : null;
            Material tMaterial = tRenderer != null ? tRenderer.material : null;
            // A main texture that is not a Texture2D counts as missing.
            mTexture = tMaterial != null ? tMaterial.mainTexture as Texture2D : null;
            if (mTexture == null)
            {
                // The fallback is set on the material so the painting shows; with no material it
                // is painted but shown nowhere.
                mTexture = new Texture2D(256, 256);
                mTexture.name = "makeup";
                if (tMaterial != null)
                {
                    tMaterial.mainTexture = mTexture;
                }
            }
            mWidth = mTexture.width;
            mHeight = mTexture.height;
            // The base is never written, so clearing layers can rebuild the original colours from
            // it.
            mBase = mTexture.GetPixels();
            // Starting from a copy keeps base colours outside any dirty rectangle, since Composite
            // uploads the whole array.
            mComposite = (Color[])mBase.Clone();

            // Layer 0 is created here so mCurrentLayer is never null when Paint or
            // ResetCurrentLayer run.
            SetCurrentCanvasLayer(0);
        }

        public TallenorMakeupBrush CurrentBrush;
        public TallenorMakeupMask CurrentPaintMask;
        public TallenorMakeupPattern CurrentPattern;
        public bool IsEraseMode;

        /// <summary>
        /// Selects the layer later painting goes to, creating it when new.
        /// </summary>
        public void SetCurrentCanvasLayer(int pLayer)
        {
            // Layers composite in ascending key order whatever order they were made in, so layer
            // -1 made later still lies under layer 0; new layers start transparent black.
            if (!mLayers.TryGetValue(pLayer, out mCurrentLayer))
            {
                mCurrentLayer = new Color[mWidth * mHeight];
                mLayers.Add(pLayer, mCurrentLayer);
            }
            // Ends the stroke so the next Paint does not draw a line from a point on the previous
            // layer.
            mInStroke = false;
        }

        /// <summary>
        /// Stamps the brush centred at pUV, along the line from the last point of the stroke.
        /// </summary>
        public void Paint(Vector2 pUV)
        {
            if (CurrentBrush == null)
            {
                return;
            }

            // For example, (0.5, 0.25) on a 256x256 texture gives texel (128, 64).
            float tX = pUV.x * mWidth;
            float tY = pUV.y * mHeight;
            // A size of 0.3 still stamps one texel.
            int tSize = Mathf.Max(1, Mathf.RoundToInt(CurrentBrush.Size));
            // An empty rectangle (min above max) that only pixels actually written widen.
            mDirtyMinX = mDirtyMinY = int.MaxValue;
            mDirtyMaxX = mDirtyMaxY = int.MinValue;

            if (!mInStroke)
            {
                Stamp(tX, tY, tSize);
            }
            else
            {
                float tDX = tX - mLastX;
                float tDY = tY - mLastY;
                // Stamps are spaced a quarter brush apart, at least one texel: size 32 moving 20
                // texels gives step 8 and ceil(2.5) = 3 stamps at thirds of the way, the start
                // point having been stamped by the previous call; no movement gives no stamp.
                float tStep = Mathf.Max(1f, tSize / 4f);
                int tCount = Mathf.CeilToInt(Mathf.Sqrt(tDX * tDX + tDY * tDY) / tStep);
                for (int i = 1; i <= tCount; i++)
                {
                    Stamp(mLastX + tDX * i / tCount, mLastY + tDY * i / tCount, tSize);
                }
            }

            mInStroke = true;
            mLastX = tX;
            mLastY = tY;
            // Skipped when nothing changed, such as a stamp wholly off the canvas.
            if (mDirtyMinX <= mDirtyMaxX)
            {
                Composite(mDirtyMinX, mDirtyMinY, mDirtyMaxX, mDirtyMaxY);
            }
        }

        public void PaintEnd()
        {
            // The next Paint then starts with a single stamp instead of joining this stroke.
            mInStroke = false;
        }

        public void ResetCurrentLayer()
        {
            System.Array.Clear(mCurrentLayer, 0, mCurrentLayer.Length);
            mInStroke = false;
            // The whole canvas is rebuilt because the cleared layer may have covered any pixel.
            Composite(0, 0, mWidth - 1, mHeight - 1);
        }

        public void Reset()
        {
            foreach (Color[] tLayer in mLayers.Values)
            {
                // Arrays are cleared, not removed, so mCurrentLayer stays valid.
                System.Array.Clear(tLayer, 0, tLayer.Length);
            }
            mInStroke = false;
            Composite(0, 0, mWidth - 1, mHeight - 1);
        }

        void Stamp(float pX, float pY, int pSize)
        {
            // Size 4 at x = 10.0 gives floor(10 - 2 + 0.5) = 8, covering 8 to 11.
            int tX0 = Mathf.FloorToInt(pX - pSize / 2f + 0.5f);
            int tY0 = Mathf.FloorToInt(pY - pSize / 2f + 0.5f);
            for (int j = 0; j < pSize; j++)
            {
                int tY = tY0 + j;
                // The stamp is clipped at the canvas edges, not wrapped.
                if (tY < 0 || tY >= mHeight)
                {
                    continue;
                }
                for (int i = 0; i < pSize; i++)
                {
                    int tX = tX0 + i;
                    if (tX < 0 || tX >= mWidth)
                    {
                        continue;
                    }

                    // The centre of each stamp cell, in 0..1 across the stamp.
                    Vector2 tBrushUV = new Vector2((i + 0.5f) / pSize, (j + 0.5f) / pSize);
                    float tAlpha = CurrentBrush.Alpha(tBrushUV.x, tBrushUV.y);
                    if (tAlpha <= 0f)
                    {
                        continue;
                    }

                    int tIndex = tY * mWidth + tX;
                    Color tDst = mCurrentLayer[tIndex];
                    if (IsEraseMode)
                    {
                        // Erasing lowers only the alpha: strength 0.5 on alpha 0.8 leaves 0.4.
                        tDst.a *= 1f - tAlpha;
                    }
                    else
                    {
                        // Texel centre on the canvas, used for the paint mask and a canvas-area
                        // pattern.
                        Vector2 tCanvasUV = new Vector2((tX + 0.5f) / mWidth, (tY + 0.5f) / mHeight);
                        if (CurrentPaintMask != null)
                        {
                            tAlpha *= CurrentPaintMask.Sample(tCanvasUV.x, tCanvasUV.y).a;
                        }
                        // Without a pattern the paint is white, and the pattern's alpha scales the
                        // strength.
                        Color tSrc = CurrentPattern != null ? CurrentPattern.Sample(tCanvasUV, tBrushUV) : Color.white;
                        tAlpha *= tSrc.a;
                        if (tAlpha <= 0f)
                        {
                            continue;
                        }
                        tSrc.a = tAlpha;
                        tDst = Over(tSrc, tDst);
                    }
                    mCurrentLayer[tIndex] = tDst;

                    mDirtyMinX = Mathf.Min(mDirtyMinX, tX);
                    mDirtyMaxX = Mathf.Max(mDirtyMaxX, tX);
                    mDirtyMinY = Mathf.Min(mDirtyMinY, tY);
                    mDirtyMaxY = Mathf.Max(mDirtyMaxY, tY);
                }
            }
        }

        /// <summary>
        /// Alpha blends pSrc over pDst.
        /// </summary>
        static Color Over(Color pSrc, Color pDst)
        {
            // Source 0.5 over destination 0.5 gives alpha 0.75; red (1,0,0,0.5) over blue
            // (0,0,1,0.5) gives tD 0.25, so r = 0.5/0.75 and b = 0.25/0.75.
            float tA = pSrc.a + pDst.a * (1f - pSrc.a);
            // Returned before dividing by zero when both colours are fully transparent.
            if (tA <= 0f)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            float tD = pDst.a * (1f - pSrc.a);
            return new Color((pSrc.r * pSrc.a + pDst.r * tD) / tA, (pSrc.g * pSrc.a + pDst.g * tD) / tA,
                             (pSrc.b * pSrc.a + pDst.b * tD) / tA, tA);
        }

        /// <summary>
        /// The bounds are inclusive.
        /// </summary>
        void Composite(int pMinX, int pMinY, int pMaxX, int pMaxY)
        {
            for (int tY = pMinY; tY <= pMaxY; tY++)
            {
                for (int tX = pMinX; tX <= pMaxX; tX++)
                {
                    int tIndex = tY * mWidth + tX;
                    Color tColor = mBase[tIndex];
                    foreach (Color[] tLayer in mLayers.Values)
                    {
                        // Fully transparent layer pixels are skipped.
                        if (tLayer[tIndex].a > 0f)
                        {
                            tColor = Over(tLayer[tIndex], tColor);
                        }
                    }
                    mComposite[tIndex] = tColor;
                }
            }
            // The whole array is uploaded and applied on every call, though only the rectangle was
            // recomputed.
            mTexture.SetPixels(mComposite);
            mTexture.Apply();
        }

        /// <summary>
        /// The key order sets the stacking order.
        /// </summary>
        SortedDictionary<int, Color[]> mLayers = new SortedDictionary<int, Color[]>();
        Color[] mCurrentLayer;
        Color[] mBase;
        Color[] mComposite;
        Texture2D mTexture;
        int mWidth;
        int mHeight;
        /// <summary>
        /// mLastX and mLastY hold the stroke's last point in texels and matter only while this is
        /// true.
        /// </summary>
        bool mInStroke;
        float mLastX;
        float mLastY;
        int mDirtyMinX;
        int mDirtyMinY;
        int mDirtyMaxX;
        int mDirtyMaxY;
    }
}
