/*
 * SAP2000 grid lines and grid axes: a line carries a type and a coordinate, an axis the stories
 * above and below it.
 */
using Rhino.Geometry;
using ZenviNia.Structure.StructGrids;

namespace ZenviNia.Structure.SAP
{
    public class SAPGridLine : StructGridLine
    {
        public enum GRIDLINETYPE { General, X, Y, Z }
        public GRIDLINETYPE Type;
        /// <summary>
        /// Lines built without a type keep coordinate 0 and type General.
        /// </summary>
        public SAPGridLine(int id, string name, int axisId, Curve curve) : base(id, name, axisId, 0, curve) { }
        public SAPGridLine(int id, string name, int axisId, GRIDLINETYPE type, double coord, Curve curve) : base(id, name, axisId, coord, curve) { Type = type; }
    }

    public class SAPGridAxis : StructAxis
    {
        public BuildingStory Upper, Lower;
        public SAPGridAxis(int id, string name, STRUCTAXISTYPE type, Plane plane, BuildingStory upper, BuildingStory lower) : base(id, name, type, plane) { Upper = upper; Lower = lower; }
    }
}
