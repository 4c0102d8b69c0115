using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Burst.Graphics
{
    /// <summary>
    /// Holds one cloned effect per material and mirrors each property into the matching effect
    /// parameter as soon as it is set, so a draw needs only the per-frame values (world matrix,
    /// light depth texture).
    /// </summary>
    public class TMaterial
    {
        /// <summary>
        /// Largest number of world matrices sent in one batch by DrawInstancing; mTempMatrices is
        /// sized to it, so the two must stay equal.
        /// </summary>
        public static readonly int sMaxInstanceCount = 60;

        protected Effect mEffectInstance;
        protected ContentManager mContentManager;
        protected string mName;
        protected GraphicsDevice mGraphicsDevice;
        protected TRenderManager mRenderManager;

        #region Fields
        // Texture
        private string mDiffuseTextureFileID = null;
        private Texture2D mDiffuseTexture = null;
        private string mSpecularTextureFileID;
        private Texture2D mSpecularTexture = null;

        /// <summary>
        /// These defaults reach the effect through BindAllParameters in the constructor.
        /// </summary>
        private Color mDiffuseColor = Color.DarkGray;
        private Color mSpecularColor = Color.White;
        private Color mEmissiveColor = Color.Black;

        private float mSpecularPower = 80f;
        private float mSpecularFactor = 1f;
        private float mAlpha = 1.0f;

        private bool mIsAlpha;

        private bool mHasDiffuseTexture = false;
        private bool mHasSpecularTexture = false;

        // Envirnment
        private TextureCube mEnvTexture = null;

        // shadow
        private EffectParameter mIsShadowEnabledParameter;
        private EffectParameter mLightViewProjectionParameter;
        private EffectParameter mLightPositionParameter;
        private EffectParameter mFarPlaneDistParameter;
        private EffectParameter mLightDepthTextureParameter;
        #endregion Fields

        #region Instance
        private List<Matrix> mWorldMatrices = new List<Matrix>();
        private Matrix[] mTempMatrices = new Matrix[sMaxInstanceCount];
        private ModelMesh mModelMesh;
        /// <summary>
        /// Read as a mesh index by Draw(Model, ref Matrix) and as a mesh-part index by
        /// DrawAllInstances.
        /// </summary>
        private int mMeshPartIndex;// just one
        #endregion Instance

        #region Methods

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TMaterial"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="contentManager">Content Manager.</param>
        /// <param name="renderManager">The render manager.</param>
        /// <param name="baseEffect">Base effect.</param>
        public TMaterial(string name, ContentManager contentManager, TRenderManager renderManager, Effect baseEffect)
        {
            mName = name;
            mContentManager = contentManager;
            mRenderManager = renderManager;
            mGraphicsDevice = renderManager.GraphicsDevice;

            // The base effect is cloned so that parameter values set by this material never reach
            // the shared base effect or other materials built from it.
            mEffectInstance = baseEffect.Clone(mGraphicsDevice);

            // Bind parameters
            BindAllParameters();

            // shadow
            mIsShadowEnabledParameter = mEffectInstance.Parameters["isShadowEnabled"];
            mLightViewProjectionParameter = mEffectInstance.Parameters["lightViewProjection"];
            mLightPositionParameter = mEffectInstance.Parameters["lightPosition"];
            mFarPlaneDistParameter = mEffectInstance.Parameters["farPlaneDist"];
            mLightDepthTextureParameter = mEffectInstance.Parameters["lightDepthTexture"];
        }

        #endregion Constructors

        /// <summary>
        /// Binds the static parameters.
        /// must be called when effect has changed
        /// </summary>
        protected virtual void BindAllParameters()
        {
            // Pushes the cached field values into the current effect instance. It runs from the
            // constructor and from the EffectInstance setter, so a new effect starts with this
            // material's colours, textures, specular factor and flags.
            mEffectInstance.Parameters["diffuseTexture"].SetValue(mDiffuseTexture);
            mEffectInstance.Parameters["hasDiffuseTexture"].SetValue(mDiffuseTexture != null);
            mEffectInstance.Parameters["specularTexture"].SetValue(mSpecularTexture);
            mEffectInstance.Parameters["hasSpecularTexture"].SetValue(mSpecularTexture != null);
            mEffectInstance.Parameters["envTexture"].SetValue(mEnvTexture);
            mEffectInstance.Parameters["useIBL"].SetValue(mEnvTexture != null);

            mEffectInstance.Parameters["diffuseColor"].SetValue(mDiffuseColor.ToVector4());
            mEffectInstance.Parameters["specularColor"].SetValue(mSpecularColor.ToVector4());
            mEffectInstance.Parameters["emissiveColor"].SetValue(mEmissiveColor.ToVector4());

            mEffectInstance.Parameters["specularPower"].SetValue(mSpecularPower);
            mEffectInstance.Parameters["specularFactor"].SetValue(mSpecularFactor);
            mEffectInstance.Parameters["alpha"].SetValue(mAlpha);
        }

        protected virtual void BindDynamicParameters()
        {
            // The depth texture is fetched only while shadows are on; with shadows off the
            // parameter keeps whatever it held before.
            if (mRenderManager.IsShadowEnabled)
            {
                mLightDepthTextureParameter.SetValue(mRenderManager.GetActiveLightDepthTarget().GetTexture());
            }
        }

        /// <summary>
        /// Draws the specified model.
        /// </summary>
        /// <param name="model">Model.</param>
        /// <param name="world">World matrix.</param>
        public void Draw(Model model, ref Matrix world)
        {
            // Dynamic parameters are bound before Begin so the passes below use them.
            BindDynamicParameters();
            ModelMesh mesh = model.Meshes[mMeshPartIndex];
            foreach (ModelMeshPart meshPart in mesh.MeshParts)
            {
                mGraphicsDevice.Vertices[0].SetSource(mesh.VertexBuffer, meshPart.StreamOffset, meshPart.VertexStride);
                mGraphicsDevice.VertexDeclaration = meshPart.VertexDeclaration;
                mGraphicsDevice.Indices = mesh.IndexBuffer;

                // World is set before Begin, so the passes pick it up without a CommitChanges
                // call.
                mEffectInstance.Parameters["world"].SetValue(world);

                mEffectInstance.Begin();
                foreach (EffectPass pass in mEffectInstance.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    mGraphicsDevice.DrawIndexedPrimitives(
                        PrimitiveType.TriangleList,
                        meshPart.BaseVertex,
                        0,
                        meshPart.NumVertices,
                        meshPart.StartIndex,
                        meshPart.PrimitiveCount);
                    pass.End();
                }
                mEffectInstance.End();
            }
        }

        /// <summary>
        /// Draws the specified model.
        /// </summary>
        /// <param name="model">Model.</param>
        /// <param name="meshPart">Mesh part.</param>
        /// <param name="world">World matrix.</param>
        public void Draw(Model model, ModelMeshPart meshPart, ref Matrix world)
        {
            BindDynamicParameters();
            // Vertex and index buffers always come from the first mesh of the model, so meshPart
            // must belong to Meshes[0].
            mGraphicsDevice.Vertices[0].SetSource(model.Meshes[0].VertexBuffer, meshPart.StreamOffset, meshPart.VertexStride);
            mGraphicsDevice.VertexDeclaration = meshPart.VertexDeclaration;
            mGraphicsDevice.Indices = model.Meshes[0].IndexBuffer;

            mEffectInstance.Parameters["world"].SetValue(world);

            mEffectInstance.Begin();

            foreach (EffectPass pass in mEffectInstance.CurrentTechnique.Passes)
            {
                pass.Begin();
                mGraphicsDevice.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    meshPart.BaseVertex,
                    0,
                    meshPart.NumVertices,
                    meshPart.StartIndex,
                    meshPart.PrimitiveCount);
                pass.End();
            }

            mEffectInstance.End();
        }

        /// <summary>
        /// Draws the specified model.
        /// </summary>
        /// <param name="device">Graphics device.</param>
        /// <param name="model">Model.</param>
        /// <param name="effect">Effect.</param>
        public static void Draw(GraphicsDevice device, Model model, Effect effect)
        {
            // No Begin/End or pass handling happens here; the caller must already have an effect
            // begun and a pass active around this call.
            ModelMesh mesh = model.Meshes[0];
            foreach (ModelMeshPart meshPart in mesh.MeshParts)
            {
                device.Vertices[0].SetSource(mesh.VertexBuffer, meshPart.StreamOffset, meshPart.VertexStride);
                device.VertexDeclaration = meshPart.VertexDeclaration;
                device.Indices = mesh.IndexBuffer;

                device.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    meshPart.BaseVertex,
                    0,
                    meshPart.NumVertices,
                    meshPart.StartIndex,
                    meshPart.PrimitiveCount);
            }
        }

        /// <summary>
        /// Adds the instance.
        /// </summary>
        /// <param name="worldMatrix">World matrix.</param>
        public void AddInstance(Matrix worldMatrix)
        {
            mWorldMatrices.Add(worldMatrix);
        }

        /// <summary>
        /// Adds the instance.
        /// </summary>
        /// <param name="worldMatrix">World matrix.</param>
        public void AddInstance(ref Matrix worldMatrix)
        {
            mWorldMatrices.Add(worldMatrix);
        }

        /// <summary>
        /// Clears the instances.
        /// </summary>
        public void ClearInstances()
        {
            mWorldMatrices.Clear();
        }

        /// <summary>
        /// Draws all instances.
        /// </summary>
        public void DrawAllInstances()
        {
            // With nothing queued the method returns before binding anything, so an empty frame
            // costs no device state changes.
            if (mWorldMatrices.Count == 0)// no instane
            {
                return;
            }

            BindDynamicParameters();

            // SetInstanceModel must have been called first; mMeshPartIndex selects a part inside
            // mModelMesh.
            ModelMeshPart meshPart = mModelMesh.MeshParts[mMeshPartIndex];

            mGraphicsDevice.Vertices[0].SetSource(mModelMesh.VertexBuffer, meshPart.StreamOffset, meshPart.VertexStride);
            mGraphicsDevice.VertexDeclaration = meshPart.VertexDeclaration;
            mGraphicsDevice.Indices = mModelMesh.IndexBuffer;

            #region Instancing
            // Passes form the outer loop and instances the inner one, so each pass begins once.
            // The world matrix then changes inside an active pass, which is why CommitChanges is
            // needed before every draw.
            mEffectInstance.Begin();
            for (int pass = 0; pass < mEffectInstance.CurrentTechnique.Passes.Count; ++pass)
            {
                mEffectInstance.CurrentTechnique.Passes[pass].Begin();
                for (int dex = 0; dex < mWorldMatrices.Count; ++dex)
                {
                    mEffectInstance.Parameters["world"].SetValue(mWorldMatrices[dex]);
                    mEffectInstance.CommitChanges();

                    mGraphicsDevice.DrawIndexedPrimitives(
                        PrimitiveType.TriangleList,
                        meshPart.BaseVertex,
                        0,
                        meshPart.NumVertices,
                        meshPart.StartIndex,
                        meshPart.PrimitiveCount);
                }
                mEffectInstance.CurrentTechnique.Passes[pass].End();
            }
            mEffectInstance.End();
            #endregion Instancing

            // The queue is emptied after drawing, so instances must be added again every frame.
            mWorldMatrices.Clear();
        }

        /// <summary>
        /// Implements instancing drawing.
        /// </summary>
        /// <param name="meshPart">Mesh part.</param>
        private void DrawInstancing(ModelMeshPart meshPart)
        {
            int dex = 0;
            while (dex < mWorldMatrices.Count)
            {
                // Splits the queue into batches of at most sMaxInstanceCount. For example, 130
                // matrices give batches of 60, 60 and 10.
                int drawLength = mWorldMatrices.Count - dex;

                if (drawLength > sMaxInstanceCount)// longer than Max num
                {
                    drawLength = sMaxInstanceCount;
                }

                // ToArray copies the whole list on every batch, not only the slice that is used.
                Array.Copy(mWorldMatrices.ToArray(), dex, mTempMatrices, 0, drawLength);
                mEffectInstance.Parameters["world"].SetValue(mTempMatrices);
                mEffectInstance.CommitChanges();

                // One call draws drawLength copies, so the vertex and primitive counts are
                // multiplied by the batch size.
                mGraphicsDevice.DrawIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    meshPart.BaseVertex,
                    0,
                    meshPart.NumVertices * drawLength,
                    meshPart.StartIndex,
                    meshPart.PrimitiveCount * drawLength);

                // Steps by the full cap. The last, shorter batch pushes dex past Count and ends
                // the loop.
                dex += sMaxInstanceCount;
            }
        }

        /// <summary>
        /// Sets the instance model.
        /// </summary>
        /// <param name="modelMesh">Model mesh.</param>
        /// <param name="index">Index.</param>
        public void SetInstanceModel(ModelMesh modelMesh, int index)
        {
            mModelMesh = modelMesh;
            mMeshPartIndex = index;
        }

        #endregion Methods

        #region Properties
        /// <summary>
        /// Gets or sets the effect instance.
        /// </summary>
        /// <value>The effect instance.</value>
        public Effect EffectInstance
        {
            get
            {
                return mEffectInstance;
            }
            set
            {
                // The assigned effect is cloned, so later changes to the caller's effect do not
                // reach this material. The cached values and shadow handles are then re-bound to
                // the clone. The previous clone is released.
                mEffectInstance.Dispose();
                mEffectInstance = value.Clone(mGraphicsDevice);
                BindAllParameters();
                mIsShadowEnabledParameter = mEffectInstance.Parameters["isShadowEnabled"];
                mLightViewProjectionParameter = mEffectInstance.Parameters["lightViewProjection"];
                mLightPositionParameter = mEffectInstance.Parameters["lightPosition"];
                mFarPlaneDistParameter = mEffectInstance.Parameters["farPlaneDist"];
                mLightDepthTextureParameter = mEffectInstance.Parameters["lightDepthTexture"];
            }
        }

        /// <summary>
        /// Gets or sets the diffuse texture.
        /// </summary>
        /// <value>The diffuse texture ID.</value>
        public string DiffuseTextureFileID
        {
            get
            {
                return mDiffuseTextureFileID;
            }
            set
            {
                mDiffuseTextureFileID = value;
                // A null ID clears both the texture and the hasDiffuseTexture flag in the effect.
                if (mDiffuseTextureFileID == null)
                {
                    mDiffuseTexture = null;
                    mEffectInstance.Parameters["diffuseTexture"].SetValue((Texture)null);
                    HasDiffuseTexture = false;
                }
                else
                {
                    // The ID field is assigned before the load, so if Load throws, the ID is
                    // changed while the texture and flag keep their old values.
                    mDiffuseTexture = mContentManager.Load<Texture2D>(mDiffuseTextureFileID);
                    mEffectInstance.Parameters["diffuseTexture"].SetValue(mDiffuseTexture);
                    HasDiffuseTexture = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the diffuse texture.
        /// </summary>
        /// <value>The diffuse texture.</value>
        public Texture2D DiffuseTexture
        {
            get
            {
                return mDiffuseTexture;
            }
            set
            {
                mDiffuseTexture = value;
                mEffectInstance.Parameters["diffuseTexture"].SetValue(mDiffuseTexture);
                // The flag follows the texture: null turns diffuse texturing off in the shader.
                HasDiffuseTexture = (mDiffuseTexture != null);
            }
        }

        /// <summary>
        /// Gets or sets the specular texture.
        /// </summary>
        /// <value>The diffuse texture ID.</value>
        public string SpecularTextureFileID
        {
            get
            {
                return mSpecularTextureFileID;
            }
            set
            {
                mSpecularTextureFileID = value;
                if (mSpecularTextureFileID == null)
                {
                    mSpecularTexture = null;
                    mEffectInstance.Parameters["specularTexture"].SetValue((Texture)null);
                    HasSpecularTexture = false;
                }
                else
                {
                    mSpecularTexture = mContentManager.Load<Texture2D>(mSpecularTextureFileID);
                    mEffectInstance.Parameters["specularTexture"].SetValue(mSpecularTexture);
                    HasSpecularTexture = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the specular texture.
        /// </summary>
        /// <value>The specular texture.</value>
        public Texture2D SpecularTexture
        {
            get
            {
                return mSpecularTexture;
            }
            set
            {
                mSpecularTexture = value;
                mEffectInstance.Parameters["specularTexture"].SetValue(mSpecularTexture);
                HasSpecularTexture = (mSpecularTexture != null);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has diffuse texture.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has diffuse texture; otherwise, <c>false</c>.
        /// </value>
        public bool HasDiffuseTexture
        {
            get
            {
                return mHasDiffuseTexture;
            }
            set
            {
                mHasDiffuseTexture = value;
                // Only the flag is sent here; it can be set independently of whether a texture is
                // actually bound.
                mEffectInstance.Parameters["hasDiffuseTexture"].SetValue(mHasDiffuseTexture);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has specular texture.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has specular texture; otherwise, <c>false</c>.
        /// </value>
        public bool HasSpecularTexture
        {
            get
            {
                return mHasSpecularTexture;
            }
            set
            {
                mHasSpecularTexture = value;
                mEffectInstance.Parameters["hasSpecularTexture"].SetValue(mHasSpecularTexture);
            }
        }

        /// <summary>
        /// Gets or sets the diffuse color.
        /// </summary>
        /// <value>The diffuse color.</value>
        public Color DiffuseColor
        {
            get
            {
                return mDiffuseColor;
            }
            set
            {
                mDiffuseColor = value;
                mEffectInstance.Parameters["diffuseColor"].SetValue(mDiffuseColor.ToVector4());
            }
        }

        /// <summary>
        /// Gets or sets the specular color.
        /// </summary>
        /// <value>The specular color.</value>
        public Color SpecularColor
        {
            get
            {
                return mSpecularColor;
            }
            set
            {
                mSpecularColor = value;
                mEffectInstance.Parameters["specularColor"].SetValue(mSpecularColor.ToVector4());
            }
        }

        /// <summary>
        /// Gets or sets the emissive color.
        /// </summary>
        /// <value>The emissive color.</value>
        public Color EmissiveColor
        {
            get
            {
                return mEmissiveColor;
            }
            set
            {
                mEmissiveColor = value;
                mEffectInstance.Parameters["emissiveColor"].SetValue(mEmissiveColor.ToVector4());
            }
        }

        /// <summary>
        /// Gets or sets the specular power.
        /// </summary>
        /// <value>The specular power.</value>
        public float SpecularPower
        {
            get
            {
                return mSpecularPower;
            }
            set
            {
                mSpecularPower = value;
                mEffectInstance.Parameters["specularPower"].SetValue(mSpecularPower);
            }
        }

        /// <summary>
        /// Gets or sets the specular factor.
        /// </summary>
        /// <value>The specular factor.</value>
        public float SpecularFactor
        {
            get
            {
                return mSpecularFactor;
            }
            set
            {
                mSpecularFactor = value;
                mEffectInstance.Parameters["specularFactor"].SetValue(mSpecularFactor);
            }
        }

        /// <summary>
        /// Gets or sets the alpha.
        /// </summary>
        /// <value>The alpha.</value>
        public float Alpha
        {
            get
            {
                return mAlpha;
            }
            set
            {
                mAlpha = value;
                mEffectInstance.Parameters["alpha"].SetValue(mAlpha);
            }
        }

        /// <summary>
        /// Gets or sets the environment texture.
        /// </summary>
        /// <value>The environment texture.</value>
        public TextureCube EnvTexture
        {
            get
            {
                return mEnvTexture;
            }
            set
            {
                mEnvTexture = value;
                mEffectInstance.Parameters["envTexture"].SetValue(mEnvTexture);
                // useIBL is true only while a cube texture is assigned.
                mEffectInstance.Parameters["useIBL"].SetValue(mEnvTexture != null);
            }
        }

        public ModelMesh InstanceModelMesh
        {
            get
            {
                return mModelMesh;
            }
        }

        #endregion Properties

        /// <summary>
        /// Only stored on the material; no effect parameter is set from it.
        /// </summary>
        public bool IsAlpha
        {
            get { return mIsAlpha; }
            set { mIsAlpha = value; }
        }
    }
}
