/*
 * Line elements that share SAPFrame: frames, links, tendons and cables. Both interface
 * constructors route through one private object constructor that copies the common element fields
 * and, when the source is another SAPFrame, its frame fields too. geometry gives the axis curve in
 * CAD units that StructElem.bake draws.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Structure.SAP
{
    public class SAPFrame : StructElem, IStructBeam, IStructElement
    {
        public Point3d MidPoint = Point3d.Unset;
        public Curve mAxisCurve;
        public SAPSect.Cardinal CardinalPoint = SAPSect.Cardinal.CENTROID;
        public double CompressionLimit, TensionLimit;
        public List<int> HingeAssignments;

        public SAPFrame(int id, int prop, int n1, int n2) : base(id, prop, new int[] { n1, n2 }) { }
        /// <summary>
        /// The cast to object picks the private constructor, so a source passed through either
        /// interface takes the same copy path.
        /// </summary>
        public SAPFrame(IStructBeam b) : this((object)b) { }
        public SAPFrame(IStructElement e) : this((object)e) { }
        /// <summary>
        /// A source that is not a StructElem yields a blank element.
        /// </summary>
        SAPFrame(object o) : base(o as StructElem ?? new StructElem())
        {
            if (!(o is SAPFrame f))
                return;
            MidPoint = f.MidPoint;
            // The curve and, through setAtts, the hinge list are duplicated, so editing the copy
            // never touches the source.
            mAxisCurve = f.mAxisCurve?.DuplicateCurve();
            CardinalPoint = f.CardinalPoint;
            setAtts(f.CompressionLimit, f.TensionLimit, f.HingeAssignments);
        }

        /// <summary>
        /// Copies the limits and hinges from an attribute record; a null hinge list stays null.
        /// </summary>
        public void setAtts(StructCurveElemAtts a) => setAtts(a.CompressionLimit, a.TensionLimit, a.mHingeAssignments);
        void setAtts(double c, double t, List<int> h)
        {
            CompressionLimit = c;
            TensionLimit = t;
            HingeAssignments = h == null ? null : new List<int>(h);
        }

        // The axis in CAD units: the stored arc, else the line between the ends (nodes plus offsets).
        internal override GeometryBase geometry()
        {
            // Expects at least two node ids; a node missing from the registry comes back null.
            StructNode a = Registry.NodeManager[NodeIDs[0]], b = Registry.NodeManager[NodeIDs[1]];
            Curve c = mAxisCurve?.DuplicateCurve();
            // A stored curve takes precedence; the straight line needs both end nodes, otherwise
            // no geometry is returned.
            if (c == null && a != null && b != null)
                c = new LineCurve(a.Point + end(0), b.Point + end(1));
            // Scales about the world origin; a null curve is passed over.
            c?.Transform(Transform.Scale(Point3d.Origin, GGRhino.GGRhino.mScaleToCAD));
            return c;
        }
        /// <summary>
        /// No offsets, or an unset one at that end, count as zero.
        /// </summary>
        Vector3d end(int i) => EndOffsets != null && EndOffsets[i].IsValid ? EndOffsets[i] : Vector3d.Zero;
    }

    public class SAPLink : SAPFrame
    {
        public SAPLink(int id, int prop, int n1, int n2) : base(id, prop, n1, n2) { }
    }

    public class SAPTendonLayoutPoint
    {
    }

    public class SAPTendonAtts : StructElem.StructCurveElemAtts
    {
        public string mGroupLoadedByTendon = "";
        public double mDiscretization;
    }

    public class SAPTendon : SAPFrame
    {
        public List<SAPTendonLayoutPoint> mLayoutPoints;
        public string mGroupLoadedByTendon = "";
        public double mDiscretization;
        public SAPTendon(int id, int prop, int n1, int n2) : base(id, prop, n1, n2) { }
    }

    // SAP2000's cable definition types.
    public enum SAPCableType { MinTensionI = 1, MinTensionJ, TensionI, TensionJ, HorizontalTension, MaxSag, LowPointSag, UndeformedLength, RelativeLength }

    public class SAPCable : SAPFrame
    {
        public SAPCableType mType;
        public int mSegments;
        public double mAddedWeight, mProjectedLoad, mValue;
        public bool mUseDeformed, mAsFrame;

        /// <summary>
        /// Cables pass property id 0 to the frame base and store the cable shape settings as given.
        /// </summary>
        public SAPCable(int id, int n1, int n2, SAPCableType type, int numSegs, double addWeight, double projLoad, double shapeVal, bool useDeform, bool asFrame)
            : base(id, 0, n1, n2)
        {
            mType = type;
            mSegments = numSegs;
            mAddedWeight = addWeight;
            mProjectedLoad = projLoad;
            mValue = shapeVal;
            mUseDeformed = useDeform;
            mAsFrame = asFrame;
        }
    }
}
