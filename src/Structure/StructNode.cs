/*
 * Node and line objects of the structural model, with their attributes. Nodes keep their point,
 * support data and lists of connected elements and lines, and can be copied from any IStructNode.
 * Lines keep two node ids and are drawn in Rhino after looking up both end nodes in the model
 * registry.
 */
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
        public int UseCount;
        public List<StructObj> ConnectedElements = new List<StructObj>();
        public List<StructLine> ConnectedLines = new List<StructLine>();
        public bool[] Restraints;
        public int Spring;
        public int Constraint;
        public Plane LocalAxis = Plane.Unset;
        public StructNode(int id, Point3d p) : base(id, "") { Point = p; }
        /// <summary>
        /// If n is not a StructObj, the base receives null and copies nothing; the id and point
        /// always come from the interface.
        /// </summary>
        public StructNode(IStructNode n) : base(n as StructObj)
        {
            cGUID = n.ID;
            Point = n.Point;
            if (n is StructNode s)
            {
                // Restraints are cloned and the connection lists rebuilt, so the copy can change
                // without touching the source's arrays or lists; the listed objects themselves
                // stay shared.
                UseCount = s.UseCount; Restraints = (bool[])s.Restraints?.Clone(); Spring = s.Spring; Constraint = s.Constraint; LocalAxis = s.LocalAxis;
                ConnectedElements = new List<StructObj>(s.ConnectedElements); ConnectedLines = new List<StructLine>(s.ConnectedLines);
            }
        }
        public void applyAttributes(StructNodeAttributes a)
        {
            // A null attribute set changes nothing.
            if (a == null) return;
            Colour = a.Colour;
            // Null restraints keep the current ones, while Spring and Constraint are always
            // overwritten, even with 0.
            if (a.Restraints != null) Restraints = (bool[])a.Restraints.Clone();
            Spring = a.Spring;
            Constraint = a.Constraint;
        }
        public void bake(RhinoDoc doc)
        {
            // The point is scaled to CAD units, and the returned Guid is kept so the next bake
            // passes it back in.
            Guid = StructureModel.Document.Bake(doc, Guid, new global::Rhino.Geometry.Point(Point * GGRhino.GGRhino.mScaleToCAD));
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
        public int[] NodeIDs = new int[2];
        public StructLine(int id) : base(id, "") { }
        public StructLine(IStructLine l) : base(l as StructObj)
        {
            cGUID = l.ID;
            if (l is StructLine s) NodeIDs = (int[])s.NodeIDs.Clone();
        }
        public void bake()
        {
            StructRegistry r = (Model ?? ggGHUtil.gModel).ModelRegistry;
            StructNode a = r.NodeManager[NodeIDs[0]], b = r.NodeManager[NodeIDs[1]];
            // If either end node is missing from the registry, nothing is baked and Guid stays as
            // it was.
            if (a == null || b == null) return;
            double s = GGRhino.GGRhino.mScaleToCAD;
            Guid = StructureModel.Document.Bake(RhinoDoc.ActiveDoc, Guid, new LineCurve(a.Point * s, b.Point * s));
        }
    }
}
