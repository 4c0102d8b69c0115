/*
 * Caches effects by asset name, loading each on first request, and pushes per-frame camera,
 * lighting and shadow values into every cached effect at once. GetEffect fills the cache and
 * BindSharedParameters walks it, so only effects requested before a bind receive its values.
 * RenderManager must be set before binding, since the shadow settings are read from it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using System.Collections.Generic;
using Burst.Scene;

namespace Burst.Graphics
{
    public class TEffectManager
    {
        #region Members

        #region Variable
        private ContentManager mContentManager = null;
        private Dictionary<string, Effect> mEffectMap = new Dictionary<string, Effect>();
        #endregion

        #region Reference
        private TRenderManager mRenderManager = null;
        #endregion

        #endregion

        #region Constructors


        public TEffectManager(ContentManager contentManager)
        {
            mContentManager = contentManager;
        }

        #endregion

        #region Methods

        public Effect GetEffect(string effectFileID)
        {
            // A miss loads the effect and stores it under the same name, so later calls for that
            // name return the cached instance.
            if (mEffectMap.ContainsKey(effectFileID))
                return mEffectMap[effectFileID];
            else
            {
                Effect effect = mContentManager.Load<Effect>(effectFileID);
                mEffectMap.Add(effectFileID, effect);
                return mEffectMap[effectFileID];
            }
        }

        /// <summary>
        /// bind parameters that are constant for a frame or more
        /// </summary>
        public void BindSharedParameters(Matrix view, Matrix projection, Vector3 cameraPosition,
            Color ambientLightColor, Vector3 sunDirection, Color sunColor, 
            List<TPointLightNode> pointLights)
        {
            // At most eight point lights are bound, taken from the front of the list. With eleven
            // lights only the first eight reach the shader and numLights is 8; with three lights
            // it is 3.
            int numLightsUsed = Math.Min(8, pointLights.Count);

            foreach (Effect effect in mEffectMap.Values)
            {
                effect.Parameters["view"].SetValue(view);
                effect.Parameters["projection"].SetValue(projection);
                effect.Parameters["cameraPosition"].SetValue(cameraPosition);
                effect.Parameters["ambientLightColor"].SetValue(ambientLightColor.ToVector4());
                effect.Parameters["sunDirection"].SetValue(sunDirection);
                effect.Parameters["sunColor"].SetValue(sunColor.ToVector4());
                
                // Every cached effect must declare each parameter named here, since all are set on
                // every effect in the cache.
                effect.Parameters["isShadowEnabled"].SetValue(mRenderManager.IsShadowEnabled);
                // The light matrices are sent only while shadows are on, so with shadows off the
                // effects keep whatever values they last had.
                if (mRenderManager.IsShadowEnabled)
                {
                    effect.Parameters["lightViewProjection"].SetValue(mRenderManager.LightView * mRenderManager.LightProjection);
                    effect.Parameters["lightPosition"].SetValue(mRenderManager.LightPosition);
                    // The far plane distance sent to the shader is twice LightDist.
                    effect.Parameters["farPlaneDist"].SetValue(mRenderManager.LightDist * 2.0f);
                }

                for (int i = 0; i < numLightsUsed; i++)
                {
                    // Each light writes into its own element of the lights array parameter.
                    pointLights[i].BindEffectParameters(effect.Parameters["lights"].Elements[i]);
                }
                effect.Parameters["numLights"].SetValue(numLightsUsed);
            }
        }

        #endregion

        #region Properties

        public TRenderManager RenderManager
        {
            get { return mRenderManager; }
            set { mRenderManager = value; }
        }

        #endregion
    }
}
