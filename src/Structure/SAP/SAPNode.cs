/*
 * Extends the structural node with three SAP2000-side fields and with lookups that find the
 * connected frame or line joining this node to another node id.
 */
using Rhino.Geometry;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Structure.SAP
{
    public class SAPNode : StructNode
    {
        public int Merge;
        public bool NegativeTolerance;
        public bool cnu;
        public SAPNode(int id, Point3d p) : base(id, p) { }
        /// <summary>
        /// Copies the base node first, then copies the three extra fields only when the source is
        /// itself a SAPNode; otherwise they stay zero and false.
        /// </summary>
        public SAPNode(IStructNode n) : base(n)
        {
            if (n is SAPNode s) { Merge = s.Merge; NegativeTolerance = s.NegativeTolerance; cnu = s.cnu; }
        }
        public StructElem frameTo(int other)
        {
            foreach (StructObj o in ConnectedElements)
                if (o is SAPFrame f && f.NodeIDs != null && f.NodeIDs.Length == 2 && (f.NodeIDs[0] == other || f.NodeIDs[1] == other) && other != cGUID)
                    return f;
            return null;
        }
        public StructLine lineTo(int other)
        {
            foreach (StructLine l in ConnectedLines)
                if (l.NodeIDs[0] == other || l.NodeIDs[1] == other) return l;
            return null;
        }
    }
}
