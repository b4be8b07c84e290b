using Rhino.Geometry;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Structure.SAP
{
    public class SAPNode : StructNode
    {
        public int ezk;
        public bool ezl;
        public bool cnu;
        public SAPNode(int id, Point3d p) : base(id, p) { }
        public SAPNode(IStructNode n) : base(n)
        {
            if (n is SAPNode s) { ezk = s.ezk; ezl = s.ezl; cnu = s.cnu; }
        }
        public StructElem con(int other)
        {
            foreach (StructObj o in cnp)
                if (o is SAPFrame f && f.dih != null && f.dih.Length == 2 && (f.dih[0] == other || f.dih[1] == other) && other != cGUID)
                    return f;
            return null;
        }
        public StructLine cnx(int other)
        {
            foreach (StructLine l in cns)
                if (l.cms[0] == other || l.cms[1] == other) return l;
            return null;
        }
    }
}
