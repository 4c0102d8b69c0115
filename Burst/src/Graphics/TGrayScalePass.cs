/*
 * Render pass that loads the GrayScalePass effect in either constructor and otherwise relies on
 * TRenderPass; the second form also takes a source texture and render target.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Burst.Graphics
{
    public class TGrayScalePass : TRenderPass
    {
        public TGrayScalePass(TRenderManager renderManager)
            : base(renderManager)
        {
            // 이펙트 로드 및 파라미터 설정
            mEffect = mRenderManager.Content.Load<Effect>("Effect//GrayScalePass");
        }

        public TGrayScalePass(TRenderManager renderManager, Texture2D srcTexture, RenderTarget2D renderTarget)
            : base(renderManager, srcTexture, renderTarget)
        {
            // 이펙트 로드 및 파라미터 설정
            mEffect = mRenderManager.Content.Load<Effect>("Effect//GrayScalePass");
        }

        /// <summary>
        /// Adds no parameters of its own; only those the base pass binds reach the effect.
        /// </summary>
        protected override void BindEffectParameters()
        {
            base.BindEffectParameters();
        }
    }
}
