/*
 * Adds toon ramp textures to the base material. The diffuse ramp is loaded in the constructor and
 * bound along with the base parameters, while the specular ramp is bound only when its property is
 * set. The property setters write straight into the material's effect instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Burst.Graphics
{
    /// <summary>
    /// material used to draw toon shading
    /// </summary>
    public class TToonMaterial : TMaterial
    {
        #region Members

        #region Variable

        #region Basic
        /// <summary>
        /// texture mapping the lighting with diffuse coefficent
        /// </summary>
        private Texture mDiffuseRamp;

        /// <summary>
        /// texture mapping the lighting with specular coefficent
        /// </summary>
        private Texture mSpecularRamp;
        #endregion

        #endregion

        #endregion

        #region Constructors

        public TToonMaterial(string name, ContentManager contentManager, TRenderManager renderManager, Effect baseEffect)
            : base(name, contentManager,renderManager,baseEffect)
        {
            // The ramp is loaded before BindAllParameters runs, so the bind sends a loaded texture
            // rather than null.
            mDiffuseRamp = mContentManager.Load<Texture>("Texture//DiffuseRampMap128");
            BindAllParameters();
        }

        #endregion

        #region Methods

        protected override void BindAllParameters()
        {
            base.BindAllParameters();
            // The base parameters are bound first, then the diffuse ramp on the same effect
            // instance.
            mEffectInstance.Parameters["diffuseRampTexture"].SetValue(mDiffuseRamp);
        }

        protected override void BindDynamicParameters()
        {
            // Adds nothing to the base behaviour.
            base.BindDynamicParameters();
        }

        #endregion

        #region Properties

        public Texture DiffuseRamp
        {
            get { return mDiffuseRamp; }
            set 
            { 
                mDiffuseRamp = value;
                mEffectInstance.Parameters["diffuseRampTexture"].SetValue(mDiffuseRamp);
            }
        }

        public Texture SpecularRamp
        {
            get { return mSpecularRamp; }
            set 
            { 
                mSpecularRamp = value;
                mEffectInstance.Parameters["specularRampTexture"].SetValue(mSpecularRamp);
            }
        }

        #endregion
    }
}
