/*
 * Base for a game world: holds the game, its scene manager and a new-object ID counter, leaves
 * per-frame update and box-body drawing to subclasses, and builds mesh scene nodes.
 */
using System;

using Burst.Graphics;
using Burst.Utility;
using Burst.Scene;

namespace Burst.Game
{
    public abstract class TWorldManager
    {
        protected TSceneManager mSceneManager;

        protected TBaseGame mBaseGame;

        // 새로 생성된 객체에 할당될 ID (0부터 순차적으로 부여된다)
        protected UInt32 mCurrentObjectID;

        public TWorldManager(TBaseGame baseGame)
        {
            mBaseGame = baseGame;
            // Read once here, so baseGame's scene manager must exist before construction.
            mSceneManager = baseGame.SceneManager;
            mCurrentObjectID = 0;
        }

        public abstract void Update(float dt);

        public abstract void DrawAllBoxBodies();

        /// <summary>
        /// One fileID picks both the model and its toon material; the node comes back without a
        /// parent.
        /// </summary>
        public TSceneNode CreateSceneNodeByMesh(String name, String fileID)
        {
            TMeshEntity newMesh = new TMeshEntity(mBaseGame.MeshManager.GetModel(fileID));
            newMesh.SetToonMaterial(mBaseGame.MaterialManager, fileID);
            TSceneNode node = new TSceneNode(name);
            node.AddEntity(newMesh);

            return node;
        }

        public TBaseGame BaseGame { get { return mBaseGame; } }
        public TSceneManager SceneManager { get { return mSceneManager; } }
    }
}
