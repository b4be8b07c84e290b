/*
 * Constraint and section-cut records. setDirection realigns a cut's local plane so its x axis
 * follows a given direction, keeping the plane's origin and z axis.
 */
using Rhino.Geometry;
using ZenviNia.Structure.StructLists;

namespace ZenviNia.Structure.SAP
{
    public class SAPConstraintLocal : StructConstraint
    {
        public bool[] Dofs;
        /// <summary>
        /// Dofs keep the order x, y, z, xx, yy, zz.
        /// </summary>
        public SAPConstraintLocal(string name, IStructList group, bool x, bool y, bool z, bool xx, bool yy, bool zz) : base(name, group) { Dofs = new[] { x, y, z, xx, yy, zz }; }
    }

    public class SAPConstraintDiaphragm : StructConstraint
    {
        /// <summary>
        /// Numbered from 1, so Y is 2, Z is 3 and AutoAxis is 4.
        /// </summary>
        public enum AXIS { X = 1, Y, Z, AutoAxis }
        public AXIS Axis;
        public IStructAxis CoordSys;
        public bool Replace;
        public SAPConstraintDiaphragm(string name, IStructList group, AXIS axis, IStructAxis coordSys, bool replace) : base(name, group) { Axis = axis; CoordSys = coordSys; Replace = replace; }
    }

    public class SAPSectionCut : StructObj
    {
        public string Group;
        public Brep Surface;
        public Plane Axis;
        public SAPSectionCut(int id, string name, string group, Brep cutSurface, Plane localAxis) : base(id, name) { Group = group; Surface = cutSurface; Axis = localAxis; }

        // Turns the local x axis about the local z axis towards the direction (projected onto the plane), then by angle.
        public void setDirection(Vector3d direction, double angle)
        {
            // An unset plane, or a direction parallel to the local z axis, leaves Axis as it was.
            if (!Axis.IsValid) return;
            Vector3d z = Axis.ZAxis, x = direction - (direction * z) * z;
            if (!x.Unitize()) return;
            // Taking y as z × x keeps the plane right-handed about its old z axis. Example: z =
            // (0,0,1) and direction (1,1,5) give x = (0.707,0.707,0).
            Plane p = new Plane(Axis.Origin, x, Vector3d.CrossProduct(z, x));
            // The angle is in radians.
            p.Rotate(angle, z);
            Axis = p;
        }
    }

    public class SAPMassSource : StructObj { }
}
