/*
 * Two attribute holders for curve and finite elements, and the local axis frame of a two-node
 * element. OrientationPlane reads the first two node positions from the registry, picks a
 * reference direction, removes its part along the member and builds a right-handed plane from what
 * remains.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;
using ZenviNia.Structure.SAP;

namespace ZenviNia.Structure.Elements
{
    public partial class StructElem
    {
        public class StructCurveElemAtts
        {
            /// <summary>
            /// The curve attributes are copied onto a frame by SAPFrame.setAtts, which takes the
            /// limits and a copy of the hinge list.
            /// </summary>
            public int mLowID = 1;
            public Guid mGlobalID;
            public double mNodeTolerance;
            public SAPSect.Cardinal mCardinal = SAPSect.Cardinal.CENTROID;
            public double CompressionLimit, TensionLimit;
            public List<int> mHingeAssignments;
        }

        public class StructFiniteElemAtts
        {
            public int mLowID, mGroup, mLowNodeID;
            public string mName;
            public Color mColour;
            public bool mDummy;
            public IStructNode mOrientNode;
            public Vector3d? mDirection;
            public double mCoincTol, mAngle;

            public StructFiniteElemAtts(int lowID, string name, int group, Color colour, bool dummy, int lowNodeID, IStructNode orientNode, Vector3d? direction, double coincTol, double angle)
            {
                mLowID = lowID;
                mName = name;
                mGroup = group;
                mColour = colour;
                mDummy = dummy;
                mLowNodeID = lowNodeID;
                mOrientNode = orientNode;
                mDirection = direction;
                mCoincTol = coincTol;
                mAngle = angle;
            }
        }

        // X along the member from its start node; Z is the local 2 axis, pointing toward the orientation
        // node, point or direction, else SAP2000's default (global X for a vertical member, otherwise
        // upward in the vertical plane); then turned by Angle about X. Model units.
        public Plane OrientationPlane()
        {
            var r = Registry;
            // Needs at least two node ids, with both nodes found in the registry; anything else
            // gives Plane.Unset.
            StructNode a = NodeIDs == null || NodeIDs.Length < 2 ? null : r.NodeManager[NodeIDs[0]], b = a == null ? null : r.NodeManager[NodeIDs[1]];
            if (b == null)
                return Plane.Unset;
            Vector3d x = b.Point - a.Point;
            // Coincident end nodes give a zero vector that cannot be unitized, so they also give
            // Plane.Unset.
            if (!x.Unitize())
                return Plane.Unset;
            StructNode o = OrientNodeID > 0 ? r.NodeManager[OrientNodeID] : null;
            // The orientation node is used when its id is positive, then a valid point, then a
            // valid vector; with none of them v is zero and the default below applies.
            Vector3d v = o != null ? o.Point - a.Point : OrientPoint.IsValid ? OrientPoint - a.Point : OrientVector.IsValid ? OrientVector : Vector3d.Zero;
            // Removes the part of v that lies along the member, leaving it perpendicular to x.
            v -= (v * x) * x;
            if (v.Length < 1e-9)
                v = Math.Sqrt(x.X * x.X + x.Y * x.Y) < 1e-3 ? Vector3d.XAxis : Vector3d.ZAxis - x.Z * x;
            v.Unitize();
            // With y = v × x, the plane's own Z axis (x × y) comes out as v.
            Plane p = new Plane(a.Point, x, Vector3d.CrossProduct(v, x));
            // Angle is taken in radians.
            p.Rotate(Angle, x);
            return p;
        }
    }
}
