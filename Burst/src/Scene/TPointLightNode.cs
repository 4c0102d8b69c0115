/*
 * A scene node holding a point light's position, range, falloff and colour, and copying them into
 * a light structure in an effect. Its bounding sphere takes the range as its radius and is centred
 * on the light's position. The node starts with Visible set to false.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Burst.Scene
{
    public class TPointLightNode : TSceneNode
    {
        public TPointLightNode(string name, Vector3 position)
            : base(name)
        {
            mPosition = position;
            // The radius is set before the position step, which only recentres the sphere; with
            // the default range 30 and scale 1, the sphere gets radius 30.
            UpdateBoundingSphere();
            UpdateBoundingSpherePosition();
            Visible = false;
        }

        public TPointLightNode(string name, Vector3 position, float range, float fallOff)
            : base(name)
        {
            mPosition = position;
            mRange = range;
            mFallOff = fallOff;
            UpdateBoundingSphere();
            UpdateBoundingSpherePosition();
            Visible = false;
        }

        /// <summary>
        /// Range is written into the radius before the base merge, so with no entities the radius
        /// ends equal to Range; setting Range alone leaves the radius unchanged until this runs
        /// again.
        /// </summary>
        public override void UpdateBoundingSphere()
        {
            mBoundingSphere.Radius = mRange;
            base.UpdateBoundingSphere();
        }

        public void BindEffectParameters(EffectParameter lightParameter)
        {
            // Position is passed with w set to 1 to mark it as a point; the member names must
            // match the light structure in the shader.
            lightParameter.StructureMembers["position"].SetValue(new Vector4(mPosition, 1));
            lightParameter.StructureMembers["range"].SetValue(mRange);
            lightParameter.StructureMembers["falloff"].SetValue(mFallOff);
            lightParameter.StructureMembers["color"].SetValue(mColor.ToVector4());
        }

        private void SetLightPosition(Vector3 position)
        {
            // Recentres the sphere without changing its radius.
            mPosition = position;
            UpdateBoundingSpherePosition();
        }

        public float Range
        {
            get { return mRange; }
            set { mRange = value; }
        }

        public float FallOff
        {
            get { return mFallOff; }
            set { mFallOff = value; }
        }

        public Color LightColor
        {
            get { return mColor; }
            set { mColor = value; }
        }

        public bool IsEnabled
        {
            get { return mIsEnabled; }
            set { mIsEnabled = value; }
        }

        private float mRange = 30.0f;
        private float mFallOff = 1.0f;
        private Color mColor = Color.White;
        private bool mIsEnabled = true;
    }
}
