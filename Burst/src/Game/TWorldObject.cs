/*
 * Base for objects placed in the world: it pairs a scene node with a numeric world id and exposes
 * position and orientation straight from that node. Its force, impulse, turn, reset and body-sync
 * hooks do nothing until a subclass overrides them.
 */
using System;
using Microsoft.Xna.Framework;
using Burst.Scene;

namespace Burst.Game
{
    public class TWorldObject
    {
        protected TSceneNode mSceneNode;
        protected uint mWorldID;

        protected bool mIsStatic;            // false

        // ----------
        public TWorldObject(uint worldID, TSceneNode sceneNode)
        {
            mWorldID = worldID;
            mSceneNode = sceneNode;
        }

        public virtual void UpdateFromBody(float dt)
        {
        }

        /**
         * @param	force		方向も含めた力
         */
        public virtual void AddForce(Vector3 force)
        {
        }

        /**
         * @param	impulse		方向も含めた力
         */
        public virtual void AddImpulse(Vector3 impulse)
        {
        }

        public virtual void Turn(Vector3 force)
        {
        }

        public virtual void Reset()
        {
        }

        //          ^ Y  -Z
        //          |   / 
        //          |  /    
        //          | /    
        // ---------------------------
        //          |      -X    X
        //          |
        //          |
        //          |
        //    X---------->
        public static float GetYaw(Quaternion q)
        {
            // A rotation about Y by angle a gives X = Z = 0, Y = sin(a/2), W = cos(a/2), so the
            // argument is 2·sin(a/2)·cos(a/2) = sin a and the result is a. Asin only returns
            // -π/2..π/2, so a yaw of 120° comes back as 60°.
            return (float)System.Math.Asin(-2.0f * (q.X * q.Z - q.W * q.Y));
        }

        #region Property
        public TSceneNode SceneNode
        {
            get { return mSceneNode; }
            set { mSceneNode = value; }
        }

        /// <summary>
        /// Reads and writes go to the scene node, so a null SceneNode makes them throw a
        /// NullReferenceException.
        /// </summary>
        public Vector3 Position
        {
            get { return mSceneNode.Position; }
            set { mSceneNode.Position = value; }
        }

        public Quaternion Orientation
        {
            get { return mSceneNode.Orientation; }
            set { mSceneNode.Orientation = value; }
        }

        public uint WorldID
        {
            get { return mWorldID; }
            set { mWorldID = value; }
        }

        public bool IsStatic
        {
            get { return mIsStatic; }
            set { mIsStatic = value; }
        }
        #endregion
    }

}
