/*
 * Area and solid elements. An area draws itself for baking as a single mesh built from its corner
 * node positions scaled to CAD units.
 */
using Rhino.Geometry;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Structure.SAP
{
    public class SAPMeshOptions
    {
    }

    public class SAPArea : StructElem, IStructFiniteElement, IStructArea
    {
        public SAPMeshOptions mMeshOptions;

        public SAPArea(int id, int prop, int[] nodes) : base(id, prop, nodes) { }
        public SAPArea(int id, int prop, int[] nodes, SAPMeshOptions smo) : base(id, prop, nodes) { mMeshOptions = smo; }
        /// <summary>
        /// A source that is not a StructElem starts blank; mesh options carry over only from
        /// another SAPArea, as the same object.
        /// </summary>
        public SAPArea(IStructFiniteElement e) : base(e as StructElem ?? new StructElem()) { mMeshOptions = (e as SAPArea)?.mMeshOptions; }

        // One face through the corner nodes in CAD units; more than four corners are fanned into triangles.
        internal override GeometryBase geometry()
        {
            Mesh m = new Mesh();
            foreach (int id in NodeIDs)
            {
                StructNode n = Registry.NodeManager[id];
                // Any missing corner node means no geometry at all.
                if (n == null)
                    return null;
                m.Vertices.Add(n.Point * GGRhino.GGRhino.mScaleToCAD);
            }
            int c = m.Vertices.Count;
            if (c < 3)
                return null;
            // Four corners make one quad; three, or five and more, are fanned from the first
            // vertex, so five corners give faces 0-1-2, 0-2-3 and 0-3-4.
            if (c == 4)
                m.Faces.AddFace(0, 1, 2, 3);
            else
                for (int i = 1; i < c - 1; i++)
                    m.Faces.AddFace(0, i, i + 1);
            m.Normals.ComputeNormals();
            return m;
        }
    }

    public class SAPSolid : StructElem
    {
        public SAPSolid(int id, int prop, int[] nodes) : base(id, prop, nodes) { }
    }
}
