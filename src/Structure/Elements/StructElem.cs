/*
 * Base for structural elements: a property id, node ids, end offsets, orientation data and a
 * layer. Subclasses supply the drawable shape through geometry, which bake sends to the document
 * on the element's layer, keeping the Guid it returns. The copy constructor clones the arrays, so
 * a copy and its source never share node or offset arrays.
 */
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
        public int PropID;
        public int OrientNodeID;
        public int[] NodeIDs;
        public Vector3d[] EndOffsets;
        public double Angle;
        public Point3d OrientPoint = Point3d.Unset;
        public Vector3d OrientVector = Vector3d.Unset;
        public int LayerIndex = -1;
        public StructElem() { }
        public StructElem(int id, int prop, int[] nodes) : base(id, "") { PropID = prop; NodeIDs = nodes; }
        public StructElem(StructElem e) : base(e)
        {
            PropID = e.PropID; OrientNodeID = e.OrientNodeID; NodeIDs = (int[])e.NodeIDs?.Clone(); EndOffsets = (Vector3d[])e.EndOffsets?.Clone();
            Angle = e.Angle; OrientPoint = e.OrientPoint; OrientVector = e.OrientVector; LayerIndex = e.LayerIndex;
        }
        /// <summary>
        /// A point and a vector are never both kept: each setter unsets the other, and
        /// OrientationPlane checks the point before the vector.
        /// </summary>
        public void orientToPoint(Point3d p, double angle) { OrientPoint = p; OrientVector = Vector3d.Unset; Angle = angle; }
        public void orientAlong(Vector3d v, double angle = 0) { OrientVector = v; OrientPoint = Point3d.Unset; Angle = angle; }
        public void setLayer(int layerIndex) { LayerIndex = layerIndex; }
        public void bake(RhinoDoc doc)
        {
            // Guid is replaced by whatever Bake returns, so a later bake passes the stored Guid
            // back in.
            Guid = StructureModel.Document.Bake(doc, Guid, geometry(), LayerIndex);
        }
        /// <summary>
        /// The base has nothing to draw; subclasses override this.
        /// </summary>
        internal virtual GeometryBase geometry() => null;
        /// <summary>
        /// Falls back to ggGHUtil.gModel when no Model is set.
        /// </summary>
        internal StructRegistry Registry => (Model ?? ggGHUtil.gModel).ModelRegistry;
    }
}
