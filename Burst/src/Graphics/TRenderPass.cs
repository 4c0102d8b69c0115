/*
 * Abstract base for full-screen shader passes: it keeps the render manager, the effect, a source
 * texture and a render target. Render draws one quad with the first pass of the effect's current
 * technique. Subclasses load mEffect and extend BindEffectParameters to bind more inputs. Render
 * binds the parameters before Effect.Begin, so they are in place for the draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Burst.Graphics
{
    public abstract class TRenderPass
    {
        #region Fields
        protected TRenderManager mRenderManager;
        protected Effect mEffect;
        protected Texture2D mSrcTexture;
        protected RenderTarget2D mRenderTarget;
        #endregion


        #region Constructors
        /// <summary>
        /// Leaves the render manager null; set RenderManager and load an effect before Render.
        /// </summary>
        public TRenderPass()
        {

        }

        public TRenderPass(TRenderManager renderManager)
        {
            mRenderManager = renderManager;
        }

        public TRenderPass(TRenderManager renderManager, Texture2D srcTexture, RenderTarget2D renderTarget)
        {
            mRenderManager = renderManager;
            mSrcTexture = srcTexture;
            mRenderTarget = renderTarget;
        }
        #endregion


        #region Methods●
        public void SetupTextures(Texture2D srcTexture, RenderTarget2D renderTarget)
        {
            mSrcTexture = srcTexture;
            mRenderTarget = renderTarget;
        }

        public virtual void Render()
        {
            BindEffectParameters();

            mEffect.Begin();
            {
                EffectPass pass = mEffect.CurrentTechnique.Passes[0];
                pass.Begin();

                // The quad spans from -Vector2.One to Vector2.One.
                mRenderManager.DrawQuadNoEffect(-Vector2.One, Vector2.One);

                pass.End();
            }
            mEffect.End();
        }
        #endregion


        #region Methods
        /// <summary>
        /// Binds only srcTexture; overrides call this first and then add their own parameters, as
        /// TFakeBloomPass does.
        /// </summary>
        protected virtual void BindEffectParameters()
        {
            mEffect.Parameters["srcTexture"].SetValue(mSrcTexture);
        }
        #endregion


        #region Properties
        public TRenderManager RenderManager
        {
            get { return mRenderManager; }
            set { mRenderManager = value; }
        }

        public Effect ActiveEffect
        {
            get { return mEffect; }
        }

        public Texture2D SrcTexture
        {
            get { return mSrcTexture; }
            set { mSrcTexture = value; }
        }
        #endregion
    }
}
