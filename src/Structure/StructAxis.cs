/*
 * Small model objects for coordinate axes, construction stages, named constraints over a group and
 * response spectra, all sharing StructObj's id and name.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure
{
    public enum STRUCTAXISTYPE { CART, CYL }

    public interface IStructAxis { }

    public class StructAxis : StructObj, IStructAxis
    {
        public STRUCTAXISTYPE Type;
        public Plane Plane;
        public StructAxis(int id, string name, STRUCTAXISTYPE type, Plane plane) : base(id, name) { Type = type; Plane = plane; }
    }

    public class StructStage : StructObj { }

    public class StructConstraint : StructObj
    {
        public StructLists.IStructList Group;
        /// <summary>
        /// Constraints are always created with id 0, and the group is held by reference.
        /// </summary>
        public StructConstraint(string name, StructLists.IStructList group) : base(0, name) { Group = group; }
    }

    public class ResponseSpectra : StructObj { }
}
