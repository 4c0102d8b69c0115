// Stand-in for XNA Framework 3.1 (not served by any registry): models; a loaded placeholder model has no meshes.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Model
    {
        internal Model() { }
        public ReadOnlyCollection<ModelMesh> Meshes { get; } = new ReadOnlyCollection<ModelMesh>(new ModelMesh[0]);
    }

    public class ModelMesh
    {
        internal ModelMesh() { }
        public ReadOnlyCollection<ModelMeshPart> MeshParts { get; } = new ReadOnlyCollection<ModelMeshPart>(new ModelMeshPart[0]);
        public ReadOnlyCollection<Effect> Effects { get; } = new ReadOnlyCollection<Effect>(new Effect[0]);
        public BoundingSphere BoundingSphere { get; }
        public VertexBuffer VertexBuffer { get; }
        public IndexBuffer IndexBuffer { get; }
        public void Draw() { }
    }

    public class ModelMeshPart
    {
        internal ModelMeshPart() { }
        public Effect Effect { get; set; }
        public VertexDeclaration VertexDeclaration { get; }
        public int StreamOffset { get; }
        public int VertexStride { get; }
        public int BaseVertex { get; }
        public int NumVertices { get; }
        public int StartIndex { get; }
        public int PrimitiveCount { get; }
    }
}
