using System;
using Rhino;
using Rhino.Geometry;

namespace ZenviNia.Structure.Elements
{
    public interface IStructElement { int ID { get; } }
    public interface IStructBeam { int ID { get; } }
    public interface IStructFiniteElement { int ID { get; } }
    public interface IStructArea { int ID { get; } }

    public partial class StructElem : StructObj
    {
        public int dif;
        public int dig;
        public int[] dih;
        public Vector3d[] dik;
        public double rfl;
        public Point3d dfv = Point3d.Unset;
        public Vector3d dfx = Vector3d.Unset;
        public int dfy = -1;
        public StructElem() { }
        public StructElem(int id, int prop, int[] nodes) : base(id, "") { dif = prop; dih = nodes; }
        public StructElem(StructElem e) : base(e)
        {
            dif = e.dif; dig = e.dig; dih = (int[])e.dih?.Clone(); dik = (Vector3d[])e.dik?.Clone();
            rfl = e.rfl; dfv = e.dfv; dfx = e.dfx; dfy = e.dfy;
        }
        public void dfu(Point3d p, double angle) { dfv = p; dfx = Vector3d.Unset; rfl = angle; }
        public void dfw(Vector3d v, double angle = 0) { dfx = v; dfv = Point3d.Unset; rfl = angle; }
        public void __nd569f65ac7be64108c26cf33(int layerIndex) { dfy = layerIndex; }
        public void __n63af4b98098c7671d356ce63(RhinoDoc doc)
        {
            Guid = StructureModel.cqj.Bake(doc, Guid, dfz(), dfy);
        }
        internal virtual GeometryBase dfz() => null;
        internal StructRegistry Registry => (Model ?? ggGHUtil.gModel).ModelRegistry;
    }
}
