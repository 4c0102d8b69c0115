/*
 * Full-screen render pass that loads the FakeBloomPass effect and feeds it a second texture
 * alongside the source texture; drawing itself is the inherited TRenderPass.Render.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;


namespace Burst.Graphics
{
    public class TFakeBloomPass : TRenderPass
    {
        #region Fields
        protected Texture2D mSrcTexture2;
        #endregion


        #region Constructors
        public TFakeBloomPass(TRenderManager renderManager) : base(renderManager)
        {
            mEffect = mRenderManager.Content.Load<Effect>("Effect//FakeBloomPass");
        }

        public TFakeBloomPass(TRenderManager renderManager, Texture2D srcTexture, RenderTarget2D renderTarget)
            : base(renderManager, srcTexture, renderTarget)
        {
            mEffect = mRenderManager.Content.Load<Effect>("Effect//FakeBloomPass");
        }
        #endregion


        #region Methods
        protected override void BindEffectParameters()
        {
            base.BindEffectParameters();

            // Runs after the base binds srcTexture. The effect must declare a parameter named
            // srcTexture2, because otherwise the name lookup finds no parameter to set.
            mEffect.Parameters["srcTexture2"].SetValue(mSrcTexture2);
        }
        #endregion


        #region Properties
        public Texture2D SrcTexture2
        {
            get { return mSrcTexture2; }
            set { mSrcTexture2 = value; }
        }
        #endregion
    }
}
