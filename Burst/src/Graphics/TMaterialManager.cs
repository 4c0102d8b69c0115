/*
 * Caches shaded materials by string key and draws them in two render-state passes. GetMaterial and
 * GetToonMaterial build a material the first time a key is requested and return that same object
 * afterwards, so every mesh part that asks with the key shares one material. Mesh entities hand
 * world matrices to these materials through AddInstance. ClearWorldMatrices asks each cached
 * material to clear its instances, and DrawAllMaterials draws the materials not flagged IsAlpha
 * first and the flagged ones second. ClearAllMaterial drops the whole cache.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Burst.Graphics
{
    public class TMaterialManager
    {
        #region fileds
        private ContentManager mContentManager;
        private TEffectManager mEffectManager;
        private TRenderManager mRenderManager;

        /// <summary>
        /// Plain materials, keyed by the string built in TMeshEntity.SetMaterial; both GetMaterial
        /// overloads read and fill this one map.
        /// </summary>
        private Dictionary<string, TMaterial> mMaterialMap = new Dictionary<string, TMaterial>();
        /// <summary>
        /// Toon materials have their own map, so a toon key never returns a plain material that has
        /// the same string.
        /// </summary>
        private Dictionary<string, TToonMaterial> mToonMaterialMap = new Dictionary<string, TToonMaterial>();
        #endregion

        #region construtors
        public TMaterialManager(ContentManager contentManager, TEffectManager effectManager, TRenderManager renderManager)
        {
            mContentManager = contentManager;
            mEffectManager = effectManager;
            mRenderManager = renderManager;
        }
        #endregion

        #region methods
        /// <summary>
        /// The default material gets the PhongShade effect object exactly as the effect manager
        /// returns it, without cloning.
        /// </summary>
        public TMaterial GetMaterial(string meshFileID)
        {
            if (!mMaterialMap.ContainsKey(meshFileID))
            {
                TMaterial newMaterial = 
                    new TMaterial(meshFileID, this.mContentManager, this.mRenderManager, mEffectManager.GetEffect(@"Effect//PhongShade"));
                mMaterialMap.Add(meshFileID, newMaterial);
            }
            return mMaterialMap[meshFileID];
        }

        /// <summary>
        /// Each new material gets its own clone of the named effect, made on the render manager's
        /// graphics device. The key alone decides reuse: once a key is cached, a later call returns
        /// that material even when effectFileID names another effect.
        /// </summary>
        public TMaterial GetMaterial(string meshFileID, string effectFileID)
        {
            if (!mMaterialMap.ContainsKey(meshFileID))
            {
                TMaterial newMaterial =
                    new TMaterial(meshFileID, this.mContentManager, this.mRenderManager,
                    mEffectManager.GetEffect(effectFileID).Clone(mRenderManager.GraphicsDevice));
                mMaterialMap.Add(meshFileID, newMaterial);
            }
            return mMaterialMap[meshFileID];
        }

        /// <summary>
        /// Works like the one-argument GetMaterial, with the ToonShade effect passed without
        /// cloning and the result cached in the toon map.
        /// </summary>
        public TToonMaterial GetToonMaterial(string meshFileID)
        {
            if (!mToonMaterialMap.ContainsKey(meshFileID))
            {
                TToonMaterial newMaterial =
                    new TToonMaterial(meshFileID, this.mContentManager, this.mRenderManager,
                    mEffectManager.GetEffect(@"Effect//ToonShade"));
                mToonMaterialMap.Add(meshFileID, newMaterial);
            }
            return mToonMaterialMap[meshFileID];
        }

        public void DrawAllMaterials()
        {
            // Opaque pass: blending and alpha test off, depth test on. In both passes toon
            // materials are drawn before plain ones.
            mRenderManager.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            mRenderManager.GraphicsDevice.RenderState.AlphaTestEnable = false;
            mRenderManager.GraphicsDevice.RenderState.DepthBufferEnable = true;
            foreach (TToonMaterial material in mToonMaterialMap.Values)
            {
                if (!material.IsAlpha)
                {
                    material.DrawAllInstances();
                }
            }

            foreach (TMaterial material in mMaterialMap.Values)
            {
                if (!material.IsAlpha)
                {
                    material.DrawAllInstances();
                }
            }

            // Alpha pass: blending stays off, and the alpha test with Greater and reference 64
            // keeps only pixels whose alpha is above 64 on the 0 to 255 scale, discarding the
            // rest.
            mRenderManager.GraphicsDevice.RenderState.AlphaTestEnable = true;
            mRenderManager.GraphicsDevice.RenderState.AlphaFunction = CompareFunction.Greater;
            mRenderManager.GraphicsDevice.RenderState.ReferenceAlpha = 64;

            foreach (TToonMaterial material in mToonMaterialMap.Values)
            {
                if (material.IsAlpha)
                {
                    material.DrawAllInstances();
                }
            }

            foreach (TMaterial material in mMaterialMap.Values)
            {
                if (material.IsAlpha)
                {
                    material.DrawAllInstances();
                }
            }
            


            // Leaves the device with blending and alpha test off, counter-clockwise faces culled
            // and depth writes on for whatever draws next.
            mRenderManager.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            mRenderManager.GraphicsDevice.RenderState.AlphaTestEnable = false;
            mRenderManager.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            mRenderManager.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
        }

        /// <summary>
        /// Drops only the manager's references. Entities whose Materials lists hold these objects
        /// keep them, and a later request with the same key builds a new material.
        /// </summary>
        public void ClearAllMaterial()
        {
            mMaterialMap.Clear();
            mToonMaterialMap.Clear();
        }

        /// <summary>
        /// Walks both maps and calls ClearInstances on each material, plain materials first.
        /// </summary>
        public void ClearWorldMatrices()
        {
            foreach (TMaterial material in mMaterialMap.Values)
            {
                material.ClearInstances();
            }

            foreach (TToonMaterial material in mToonMaterialMap.Values)
            {
                material.ClearInstances();
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Returns the live dictionary rather than a copy, so changes made through it change the
        /// cache itself.
        /// </summary>
        public Dictionary<string, TMaterial> MaterialMap
        {
            get { return mMaterialMap; }
        }

        public Dictionary<string, TToonMaterial> ToonMaterialMap
        {
            get { return mToonMaterialMap; }
        }

        public TEffectManager EffectManager
        {
            get { return mEffectManager; }
        }

        public ContentManager ContentManager
        {
            get { return mContentManager; }
        }

        public TRenderManager RenderManager
        {
            get { return mRenderManager; }
        }
        #endregion
    }


}
