// Stand-in for XNA Framework 3.1 (not served by any registry): effects whose parameters keep the values set on them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : IDisposable
    {
        internal Effect() { CurrentTechnique = new EffectTechnique(); }

        public EffectParameterCollection Parameters { get; } = new EffectParameterCollection();
        public EffectTechnique CurrentTechnique { get; }

        /// <summary>
        /// Begin and End do nothing here; in XNA they set up the device for the current technique.
        /// </summary>
        public void Begin() { }
        public void Begin(SaveStateMode saveStateMode) { }
        public void End() { }
        public void CommitChanges() { }
        public void Dispose() { }

        public Effect Clone(GraphicsDevice device)
        {
            Effect copy = new Effect();
            Parameters.CopyTo(copy.Parameters);
            return copy;
        }
    }

    public sealed class EffectPool { }

    public class EffectTechnique
    {
        internal EffectTechnique() { }
        /// <summary>
        /// Every technique has exactly one pass here; in XNA the passes come from the compiled
        /// effect.
        /// </summary>
        public ReadOnlyCollection<EffectPass> Passes { get; } = new ReadOnlyCollection<EffectPass>(new[] { new EffectPass() });
    }

    public class EffectPass
    {
        internal EffectPass() { }
        public void Begin() { }
        public void End() { }
    }

    public class EffectParameterCollection
    {
        private readonly Dictionary<string, EffectParameter> items = new Dictionary<string, EffectParameter>();

        internal EffectParameterCollection() { }

        /// <summary>
        /// Any name or index gives a parameter, made on first use and then kept; in XNA only the
        /// effect's declared parameters exist, and an unknown name gives null.
        /// </summary>
        public EffectParameter this[string name] => Get(name);
        public EffectParameter this[int index] => Get("#" + index);

        private EffectParameter Get(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (!items.TryGetValue(key, out EffectParameter p)) items[key] = p = new EffectParameter();
            return p;
        }

        internal void CopyTo(EffectParameterCollection target)
        {
            foreach (var pair in items) pair.Value.CopyTo(target.Get(pair.Key));
        }
    }

    public class EffectParameter
    {
        private EffectParameterCollection elements, members;

        internal EffectParameter() { }

        internal object Value { get; private set; }

        public EffectParameterCollection Elements => elements ??= new EffectParameterCollection();
        public EffectParameterCollection StructureMembers => members ??= new EffectParameterCollection();

        public void SetValue(bool value) { Value = value; }
        public void SetValue(int value) { Value = value; }
        public void SetValue(float value) { Value = value; }
        public void SetValue(Vector3 value) { Value = value; }
        public void SetValue(Vector4 value) { Value = value; }
        public void SetValue(Matrix value) { Value = value; }
        public void SetValue(Texture value) { Value = value; }
        public void SetValue(float[] value) { Value = value?.Clone(); }
        public void SetValue(Vector2[] value) { Value = value?.Clone(); }
        public void SetValue(Matrix[] value) { Value = value?.Clone(); }

        internal void CopyTo(EffectParameter target)
        {
            target.Value = Value is Array a ? a.Clone() : Value;
            elements?.CopyTo(target.Elements);
            members?.CopyTo(target.StructureMembers);
        }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice device, EffectPool effectPool) { }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Texture2D Texture { get; set; }
        public bool TextureEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }
        public float Alpha { get; set; } = 1f;
        public Vector3 DiffuseColor { get; set; } = Vector3.One;
        public Vector3 SpecularColor { get; set; } = Vector3.One;
        public Vector3 EmissiveColor { get; set; }

        /// <summary>
        /// Does nothing here; XNA switches on lighting with a standard three-light setup.
        /// </summary>
        public void EnableDefaultLighting() { }
    }
}
