/*
 * Draws a model either directly with its BasicEffects or by handing its world matrix to shared
 * materials from TMaterialManager. The SetMaterial and SetToonMaterial overloads fetch one cached
 * material per mesh part, keyed by a prefix plus the mesh and part index. They copy texture and
 * colours from the part's BasicEffect and append the material to mMaterials. Once that list is
 * non-empty, Draw queues an instance in each material instead of drawing, and the manager later
 * draws all queued instances together. Constructing the entity or assigning Model recomputes a
 * bounding sphere and an axis-aligned box from the model's meshes and vertex data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Burst.Scene;

namespace Burst.Graphics
{
    #region MeshEntity
    public class TMeshEntity : TEntity
    {
        private Model mModel;
        /// <summary>
        /// Filled only by the SetMaterial and SetToonMaterial calls, which append and never remove.
        /// A second call therefore adds a second material per part, and the part is queued twice
        /// per draw.
        /// </summary>
        private List<TMaterial> mMaterials = new List<TMaterial>();

        /// <summary>
        /// Set by the first SetMaterial or SetToonMaterial call only; later calls leave it
        /// unchanged.
        /// </summary>
        private string mMeshFileID;

        public TMeshEntity(string name, Model model)
            : base(name)
        {
            this.mModel = model;
            UpdateBoundingSphere();
        }

        /// <summary>
        /// Uses the base parameterless constructor, so the name stays the empty string.
        /// </summary>
        public TMeshEntity(Model model)
        {
            this.mModel = model;
            UpdateBoundingSphere();
        }

        public override void Draw(ref Matrix view, ref Matrix projection)
        {
            // With materials assigned nothing is drawn here: the world matrix goes to each
            // material, and the manager's DrawAllMaterials renders it later together with every
            // other entity sharing that material.
            if (mMaterials.Count > 0)
            {
                AddRenderInstances();
                return;
            }

            if (mModel != null)
            {
                // Needs a parent node. The local transform is applied first, then the node's world
                // transform.
                Matrix worldMatrix = mLocalTransform * mParentNode.WorldTransform;
                foreach (ModelMesh mesh in mModel.Meshes)
                {
                    // The typed foreach casts each effect to BasicEffect, so a mesh with any other
                    // effect type throws here. Lighting, view, projection and world are written on
                    // every draw because the effects are stored in the Model and keep whatever the
                    // previous draw set.
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.EnableDefaultLighting();
                        effect.View = view;
                        effect.Projection = projection;
                        effect.World = worldMatrix;
                    }
                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// Draws every part with the caller's effect, which must expose a "World" parameter; the
        /// world matrix is mLocalTransform times the parent's world transform, as in the normal draw.
        /// </summary>
        public override void Draw(GraphicsDevice device, Effect effect)
        {
            foreach (ModelMesh mesh in mModel.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Binds the whole mesh vertex buffer from the part's stream offset; BaseVertex
                    // in the draw call then picks the part's first vertex.
                    device.Vertices[0].SetSource(
                        mesh.VertexBuffer,
                        meshPart.StreamOffset,
                        meshPart.VertexStride);

                    device.VertexDeclaration = meshPart.VertexDeclaration;
                    device.Indices = mesh.IndexBuffer;

                    // Set world matrix for the mesh.
                    effect.Parameters["World"].SetValue(
                        mLocalTransform * mParentNode.WorldTransform);

                    // Commit the adjusted world matrix.
                    effect.CommitChanges();

                    // Render the mesh.
                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        // Only passes are begun and ended here. Effect.Begin and End, and every
                        // parameter other than World, are left to the caller.
                        pass.Begin();

                        device.DrawIndexedPrimitives(
                           PrimitiveType.TriangleList,
                            meshPart.BaseVertex, 0, meshPart.NumVertices,
                            meshPart.StartIndex, meshPart.PrimitiveCount);

                        pass.End();
                    }
                }
            }
        }

        /// <summary>
        /// Starts again from an empty sphere, so assigning a new model drops the old model's extent.
        /// </summary>
        private void UpdateBoundingSphere()
        {
            // With no model, the previous sphere and box are kept.
            if (mModel == null)
                return;

            // The starting sphere is a zero-radius point at the origin, and each merge must also
            // enclose it, so the result always contains the model-space origin.
            mBoundingSphere = new BoundingSphere();
            foreach (ModelMesh mesh in mModel.Meshes)
            {
                mBoundingSphere = BoundingSphere.CreateMerged(mBoundingSphere,
                    mesh.BoundingSphere);
            }

            // Both volumes are in model space; no transform is applied to either.
            mAABB = GetModelBB(mModel);

            // Propagates only when attached. During construction mParentNode is still null, so
            // only the Model setter reaches this.
            if (mParentNode != null)
            {
                mParentNode.UpdateBoundingSphere();
            }
        }

        public void SetMaterial(TMaterialManager materialManager,
            string meshFileID)
        {
            if (mMeshFileID == null)
            {
                mMeshFileID = meshFileID;
            }

            // Requires a model, and each part must carry a BasicEffect, because the cast result is
            // used without a null check.
            for (int meshIndex = 0; meshIndex < mModel.Meshes.Count; meshIndex++)
            {
                for (int meshPartIndex = 0; meshPartIndex < mModel.Meshes[meshIndex].MeshParts.Count; meshPartIndex++)
                {
                    BasicEffect baseEffect =
                        mModel.Meshes[meshIndex].MeshParts[meshPartIndex].Effect as BasicEffect;

                    // The key is prefix, mesh index, underscore, part index: meshFileID "crate"
                    // with mesh 1 and part 0 gives "crate1_0". Entities using the same meshFileID
                    // therefore share one material per part.
                    System.Text.StringBuilder materialKey = new System.Text.StringBuilder(meshFileID);
                    materialKey.Append(meshIndex.ToString());
                    materialKey.Append("_");
                    materialKey.Append(meshPartIndex.ToString());

                    TMaterial newMaterial = null;
                    // Parts whose Alpha is below 1 get a cloned PhongShadeAlpha effect, and the
                    // rest get the default PhongShade material. Because the key alone decides
                    // reuse, whichever effect first created a key stays with it.
                    if (baseEffect.Alpha < 1.0f)
                    {
                        newMaterial = materialManager.GetMaterial(materialKey.ToString(), @"Effect//PhongShadeAlpha");
                    }
                    else
                    {
                        newMaterial = materialManager.GetMaterial(materialKey.ToString());
                    }

                    mMaterials.Add(newMaterial);
                    // SetInstanceModel runs again on a cached material each time any entity
                    // requests it.
                    newMaterial.SetInstanceModel(mModel.Meshes[meshIndex], meshPartIndex);
                    SetupMaterial(newMaterial, baseEffect);                
                }
            }
        }

        /// <summary>
        /// The same per-part loop, but every part gets the caller's effect and the part's Alpha is
        /// not checked.
        /// </summary>
        public void SetMaterial(TMaterialManager materialManager,
            string meshFileID, string effectFileID)
        {
            if (mMeshFileID == null)
            {
                mMeshFileID = meshFileID;
            }

            for (int meshIndex = 0; meshIndex < mModel.Meshes.Count; meshIndex++)
            {
                for (int meshPartIndex = 0; meshPartIndex < mModel.Meshes[meshIndex].MeshParts.Count; meshPartIndex++)
                {
                    System.Text.StringBuilder materialKey = new System.Text.StringBuilder(meshFileID);
                    materialKey.Append(meshIndex.ToString());
                    materialKey.Append("_");
                    materialKey.Append(meshPartIndex.ToString());

                    TMaterial newMaterial = materialManager.GetMaterial(materialKey.ToString(), effectFileID);
                    mMaterials.Add(newMaterial);
                    newMaterial.SetInstanceModel(mModel.Meshes[meshIndex], meshPartIndex);

                    BasicEffect baseEffect =
                        mModel.Meshes[meshIndex].MeshParts[meshPartIndex].Effect as BasicEffect;

                    SetupMaterial(newMaterial, baseEffect);
                }
            }
        }

        /// <summary>
        /// Keys are built from materialKey instead of meshFileID, so two entities with the same
        /// mesh can get separate materials by passing different keys. meshFileID is only recorded.
        /// </summary>
        public void SetMaterial(TMaterialManager materialManager,
            string meshFileID, string effectFileID, string materialKey)
        {
            if (mMeshFileID == null)
            {
                mMeshFileID = meshFileID;
            }

            for (int meshIndex = 0; meshIndex < mModel.Meshes.Count; meshIndex++)
            {
                for (int meshPartIndex = 0; meshPartIndex < mModel.Meshes[meshIndex].MeshParts.Count; meshPartIndex++)
                {
                    System.Text.StringBuilder matKey = new System.Text.StringBuilder(materialKey);
                    matKey.Append(meshIndex.ToString());
                    matKey.Append("_");
                    matKey.Append(meshPartIndex.ToString());

                    TMaterial newMaterial = materialManager.GetMaterial(matKey.ToString(), effectFileID);
                    mMaterials.Add(newMaterial);
                    newMaterial.SetInstanceModel(mModel.Meshes[meshIndex], meshPartIndex);

                    BasicEffect baseEffect =
                        mModel.Meshes[meshIndex].MeshParts[meshPartIndex].Effect as BasicEffect;

                    SetupMaterial(newMaterial, baseEffect);
                }
            }
        }

        public void SetToonMaterial(TMaterialManager materialManager,
            string meshFileID)
        {
            if (mMeshFileID == null)
            {
                mMeshFileID = meshFileID;
            }

            for (int meshIndex = 0; meshIndex < mModel.Meshes.Count; meshIndex++)
            {
                for (int meshPartIndex = 0; meshPartIndex < mModel.Meshes[meshIndex].MeshParts.Count; meshPartIndex++)
                {
                    System.Text.StringBuilder materialKey = new System.Text.StringBuilder(meshFileID);
                    materialKey.Append(meshIndex.ToString());
                    materialKey.Append("_");
                    materialKey.Append(meshPartIndex.ToString());

                    // The part index is appended twice: mesh 0, part 1 of "crate" gives
                    // "crate0_11". The lookup goes to the toon map, which is separate from plain
                    // materials.
                    TToonMaterial newMaterial = 
                        materialManager.GetToonMaterial(materialKey.ToString() + meshPartIndex.ToString());
                    // Toon materials share the list with plain ones and are queued by
                    // AddRenderInstances in the same way.
                    mMaterials.Add(newMaterial);
                    newMaterial.SetInstanceModel(mModel.Meshes[meshIndex], meshPartIndex);

                    BasicEffect baseEffect =
                        mModel.Meshes[meshIndex].MeshParts[meshPartIndex].Effect as BasicEffect;
                    SetupMaterial(newMaterial, baseEffect);
                }
            }
        }

        /// <summary>
        /// Copies the texture, diffuse colour and specular colour, then reads the red emissive
        /// channel as a flag: 0.95 returns early, 0.5 sets IsAlpha, and 0.02 leaves it as it was.
        /// IsAlpha is only ever set to true here, and since materials are shared, one flagged part
        /// flags the material for every entity using that key. The BasicEffect Alpha picks the
        /// effect in SetMaterial but does not set IsAlpha.
        /// </summary>
        private void SetupMaterial(TMaterial material, BasicEffect baseEffect)
        {
            material.DiffuseTexture = baseEffect.Texture;
            material.DiffuseColor = new Color(baseEffect.DiffuseColor);
            material.SpecularColor = new Color(baseEffect.SpecularColor);

            if (baseEffect.EmissiveColor.X > 0.9f)
                return;

            if (baseEffect.EmissiveColor.X > 0.05f)
            {
                material.IsAlpha = true;
            }
        }

        /// <summary>
        /// Adds one world matrix per material, so each part gets one instance per call. Like Draw,
        /// it needs a parent node.
        /// </summary>
        public void AddRenderInstances()
        {
            for (int i = 0; i < mMaterials.Count; i++)
            {
                Matrix worldMatrix = mLocalTransform * mParentNode.WorldTransform;
                mMaterials[i].AddInstance(ref worldMatrix);
            }
        }

        #region Get Model Bounding Box
        /// <summary>
        /// Reads each part's vertices from the mesh vertex buffer as raw bytes and assumes position
        /// is the first three floats of each vertex. A model with no vertices leaves min at
        /// MaxValue and max at MinValue.
        /// </summary>
        public static BoundingBox GetModelBB(Model model)
        {
            Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            Vector3 min = new Vector3(
             float.MaxValue,
             float.MaxValue,
             float.MaxValue);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    int stride = meshPart.VertexStride;

                    int vertexCount = meshPart.NumVertices;

                    // GetData fills from the start of the mesh buffer, so the bytes are read up to
                    // the end of this part and the scan starts at the part's first vertex.
                    int start = meshPart.StreamOffset + meshPart.BaseVertex * stride;
                    byte[] vbytes = new byte[start + stride * vertexCount];
                    mesh.VertexBuffer.GetData(vbytes);

                    int verticesLength = vbytes.Length;
                    // Example: StreamOffset 0, BaseVertex 10, stride 32 and 4 vertices give start
                    // 320 and a 448-byte array. i then takes 320, 352, 384 and 416, one value per
                    // vertex of the part.
                    for (int i = start; i < verticesLength; i += stride)
                    {
                        float valueX = BitConverter.ToSingle(vbytes, i);
                        float valueY = BitConverter.ToSingle(vbytes, i + 4);
                        float valueZ = BitConverter.ToSingle(vbytes, i + 8);

                        if (valueX < min.X) min.X = valueX;
                        if (valueX > max.X) max.X = valueX;
                        if (valueY < min.Y) min.Y = valueY;
                        if (valueY > max.Y) max.Y = valueY;
                        if (valueZ < min.Z) min.Z = valueZ;
                        if (valueZ > max.Z) max.Z = valueZ;
                    }
                }
            }

            // The box is in model space and covers every part of every mesh.
            return new BoundingBox(min, max);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Setting a model recomputes both bounding volumes and, when the entity is attached, asks
        /// the parent node to update its own.
        /// </summary>
        public Model Model
        {
            get { return mModel; }
            set
            {
                mModel = value;
                UpdateBoundingSphere();
            }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<TMaterial> Materials
        {
            get { return mMaterials; }
        }

        #endregion

    }
    #endregion
}
