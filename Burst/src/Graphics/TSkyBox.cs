/*
 * Draws a cube-mapped sky as a model scaled out to a set distance and kept centred on the active
 * camera. Construction loads the cube texture, then Init loads the sky effect and model and
 * assigns that effect to every mesh part. After that, Draw only sets the effect's parameters and
 * draws the meshes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Burst.Game;

namespace Burst.Graphics
{
    public class TSkyBox
    {
        public TSkyBox(TBaseGame baseGame, string textureFileID)
        {
            mGame = baseGame;
            mCubeTexture = mGame.ContentManager.Load<TextureCube>(textureFileID);
            // The default scale is 3000 on each axis, and Draw scales the model by it.
            mDistance = new Vector3(3000, 3000, 3000);
            Init();
        }

        public TSkyBox(TBaseGame baseGame, string textureFileID, float distance)
        {
            mGame = baseGame;
            mCubeTexture = mGame.ContentManager.Load<TextureCube>(textureFileID);
            mDistance = new Vector3(distance, distance, distance);
            Init();
        }

        private void Init()
        {
            // Paths are relative to the game's content manager; each mesh part gets this same
            // effect, so Draw sets the parameters once for all of them.
            mEffect = mGame.ContentManager.Load<Effect>("Model//Skybox_Effect");
            mModel = mGame.ContentManager.Load<Model>("Model//SkyBox_Model");

            for (int i = 0; i < mModel.Meshes.Count; i++)
            {
                for (int j = 0; j < mModel.Meshes[i].MeshParts.Count; j++)
                {
                    mModel.Meshes[i].MeshParts[j].Effect = mEffect;
                }
            }
        }

        public void Draw(Matrix view, Matrix projection)
        {
            // Scale is applied before translation, so the model grows about its own origin and
            // then moves to the camera; with distance 3000 and the camera at (0,50,0), the model
            // is scaled 3000 times and centred on (0,50,0).
            Matrix worldMatrix = Matrix.CreateScale(mDistance) * Matrix.CreateTranslation(mGame.ActiveCamera.Position);
            mEffect.Parameters["World"].SetValue(worldMatrix);
            mEffect.Parameters["View"].SetValue(view);
            mEffect.Parameters["Projection"].SetValue(projection);
            mEffect.Parameters["surfaceTexture"].SetValue(mCubeTexture);
            mEffect.Parameters["EyePosition"].SetValue(mGame.ActiveCamera.Position);

            // The meshes are drawn once for each pass of the current technique.
            for (int i = 0; i < mEffect.CurrentTechnique.Passes.Count; i++)
            {
                for (int j = 0; j < mModel.Meshes.Count; j++)
                    mModel.Meshes[j].Draw();
            }
        }

        /// <summary>
        /// Loads through the content manager; the new texture is bound on the next Draw.
        /// </summary>
        public void SetCubeTexture(string textureFileID)
        {
            mCubeTexture = mGame.ContentManager.Load<TextureCube>(textureFileID);
        }

        /// <summary>
        /// Takes effect on the next Draw, which rebuilds the world matrix every frame.
        /// </summary>
        public void SetDistance(float distance)
        {
            mDistance = new Vector3(distance, distance, distance);
        }

        public TextureCube CubeTexture
        {
            get { return mCubeTexture; }
            set { mCubeTexture = value; }
        }

        private Model mModel;
        private Effect mEffect;
        private TextureCube mCubeTexture;

        private TBaseGame mGame;
        private Vector3 mDistance;
    }
}
