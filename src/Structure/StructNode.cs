using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Structure
{
    public interface IStructNode
    {
        int ID { get; }
        Point3d Point { get; }
    }

    public class StructNodeAttributes
    {
        public Color Colour;
        public bool[] Restraints;
        public int Spring;
        public string Name;
        public int Constraint;
        public int LoNode;
        public StructNodeAttributes(Color colour, bool[] restraints, int spring, string name, int constraint, int loNode)
        {
            Colour = colour; Restraints = restraints; Spring = spring; Name = name; Constraint = constraint; LoNode = loNode;
        }
    }

    public class StructNode : StructObj, IStructNode
    {
        public Point3d Point { get; set; }
        public int cnt;
        public List<StructObj> cnp = new List<StructObj>();
        public List<StructLine> cns = new List<StructLine>();
        public bool[] cnk;
        public int cnl;
        public int cno;
        public Plane cnv = Plane.Unset;
        public StructNode(int id, Point3d p) : base(id, "") { Point = p; }
        public StructNode(IStructNode n) : base(n as StructObj)
        {
            cGUID = n.ID;
            Point = n.Point;
            if (n is StructNode s)
            {
                cnt = s.cnt; cnk = (bool[])s.cnk?.Clone(); cnl = s.cnl; cno = s.cno; cnv = s.cnv;
                cnp = new List<StructObj>(s.cnp); cns = new List<StructLine>(s.cns);
            }
        }
        public void coa(StructNodeAttributes a)
        {
            if (a == null) return;
            Colour = a.Colour;
            if (a.Restraints != null) cnk = (bool[])a.Restraints.Clone();
            cnl = a.Spring;
            cno = a.Constraint;
        }
        public void __nffdd50dda2e596e1a951fe52(RhinoDoc doc)
        {
            Guid = StructureModel.cqj.Bake(doc, Guid, new global::Rhino.Geometry.Point(Point * GGRhino.GGRhino.mScaleToCAD));
        }
    }

    public interface IStructLine
    {
        int ID { get; }
    }

    public class LineAttributes
    {
        public int mLoNodeID;
        public int mLoID;
        public LineAttributes(int loNode, int loID) { mLoNodeID = loNode; mLoID = loID; }
    }

    public class StructLine : StructObj, IStructLine
    {
        public int[] cms = new int[2];
        public StructLine(int id) : base(id, "") { }
        public StructLine(IStructLine l) : base(l as StructObj)
        {
            cGUID = l.ID;
            if (l is StructLine s) cms = (int[])s.cms.Clone();
        }
        public void cng()
        {
            StructRegistry r = (Model ?? ggGHUtil.gModel).ModelRegistry;
            StructNode a = r.NodeManager[cms[0]], b = r.NodeManager[cms[1]];
            if (a == null || b == null) return;
            double s = GGRhino.GGRhino.mScaleToCAD;
            Guid = StructureModel.cqj.Bake(RhinoDoc.ActiveDoc, Guid, new LineCurve(a.Point * s, b.Point * s));
        }
    }
}
