/*
 * Blurs the source texture with a 15-tap Gaussian split into a horizontal and a vertical sweep.
 * Offsets and weights for both directions are precomputed into four arrays. The constructors fill
 * them for a 512-texel texture, and SetBlurParameters(width, height) fills them again for another
 * size. Render uploads the horizontal set and draws a full quad, then swaps in the vertical set
 * and draws again within the same effect pass.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace Burst.Graphics
{
    public class TGaussianBlurPass : TRenderPass
    {
        #region Fields
        private Vector2[] mSampleOffsetsH = new Vector2[15];
        private float[] mSampleWeightsH = new float[15];
        private Vector2[] mSampleOffsetsV = new Vector2[15];
        private float[] mSampleWeightsV = new float[15];
        #endregion


        #region Constructors
        public TGaussianBlurPass(TRenderManager renderManager)
            : base(renderManager)
        {
            mEffect = mRenderManager.Content.Load<Effect>("Effect//GaussianBlurPass");

            // Texel size for a 512-wide texture; call SetBlurParameters(width, height) when the
            // source has another size.
            float dx = 1.0f / 512;
            SetBlurParameters(dx, 0, ref mSampleOffsetsH, ref mSampleWeightsH);
            SetBlurParameters(0, dx, ref mSampleOffsetsV, ref mSampleWeightsV);
        }

        public TGaussianBlurPass(TRenderManager renderManager, Texture2D srcTexture, RenderTarget2D renderTarget)
            : base(renderManager, srcTexture, renderTarget)
        {
            mEffect = mRenderManager.Content.Load<Effect>("Effect//GaussianBlurPass");

            float dx = 1.0f / 512;
            SetBlurParameters(dx, 0, ref mSampleOffsetsH, ref mSampleWeightsH);
            SetBlurParameters(0, dx, ref mSampleOffsetsV, ref mSampleWeightsV);
        }
        #endregion


        #region Methods
        protected override void BindEffectParameters()
        {
            base.BindEffectParameters();
        }
        #endregion


        #region Methods
        public override void Render()
        {
            BindEffectParameters();

            mEffect.Parameters["sampleWeights"].SetValue(mSampleWeightsH);
            mEffect.Parameters["sampleOffsets"].SetValue(mSampleOffsetsH);

            mEffect.Begin();
            {
                EffectPass pass = mEffect.CurrentTechnique.Passes[0];

                // Draw h
                pass.Begin();
                {
                    mRenderManager.DrawQuadNoEffect(-Vector2.One, Vector2.One);
                }

                // Draw v
                {
                    mEffect.Parameters["sampleWeights"].SetValue(mSampleWeightsV);
                    mEffect.Parameters["sampleOffsets"].SetValue(mSampleOffsetsV);
                    // Parameters changed inside an active pass only reach the device after
                    // CommitChanges; the horizontal set needs none because it was set before
                    // pass.Begin.
                    mEffect.CommitChanges();
                mRenderManager.DrawQuadNoEffect(-Vector2.One, Vector2.One);
                }

                pass.End();
            }
            mEffect.End();
        }
        #endregion


        public void SetBlurParameters(int width, int height)
        {
            // Width 256 gives dx = 1/256; a zero size makes the float step infinite.
            float dx = 1.0f / width;
            float dy = 1.0f / height;
            SetBlurParameters(dx, 0, ref mSampleOffsetsH, ref mSampleWeightsH);
            SetBlurParameters(0, dy, ref mSampleOffsetsV, ref mSampleWeightsV);
        }

        private void SetBlurParameters(float dx, float dy, ref Vector2[] vSampleOffsets, ref float[] fSampleWeights)
        {
            // Slot 0 is the centre tap; slots 2i+1 and 2i+2 hold the mirrored pair for i = 0..6,
            // filling all 15 entries.
            fSampleWeights[0] = ComputeGaussian(0);
            vSampleOffsets[0] = new Vector2(0);

            float fTotalWeights = fSampleWeights[0];

            for(int i = 0; i < 7; ++i)
            {
                // Compute the offset and weight.
                float fWeight = ComputeGaussian(i + 1);
                fSampleWeights[i * 2 + 1] = fWeight;
                fSampleWeights[i * 2 + 2] = fWeight;

                fTotalWeights += fWeight * 2f;

                // Compute the offsets.
                float fOffset = i * 2 + 1.5f;
                Vector2 vOffset = new Vector2(dx, dy) * fOffset;
                vSampleOffsets[i * 2 + 1] = vOffset;
                vSampleOffsets[i * 2 + 2] = -vOffset;
            }

            // Normalize the list of sample weights.
            for(int i = 0; i < fSampleWeights.Length; ++i)
                fSampleWeights[i] /= fTotalWeights;
        }

        private float ComputeGaussian(float n)
        {
            // Any constant factor in front of the exponential cancels in the normalization, so
            // only exp(-n²/8) shapes the kernel: n = 1 gives 0.88 of the centre weight, n = 7
            // about 0.002.
            float fSigma = 2.0f;
            return fSigma = (float)(1.0 / System.Math.Sqrt(2 * System.Math.PI * fSigma) * System.Math.Exp(-(n * n) / (2 * fSigma * fSigma)));
        }
    }
}
