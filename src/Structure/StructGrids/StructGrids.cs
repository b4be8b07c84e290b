/*
 * Holds grid lines, each a curve at a coordinate tied to an axis id, and an empty building-story
 * type.
 */
using Rhino.Geometry;

namespace ZenviNia.Structure.StructGrids
{
    public class StructGridLine : StructObj
    {
        public int mAxisID;
        public double Coord;
        public Curve Curve;
        public StructGridLine(int id, string name, int axisId, double coord, Curve curve) : base(id, name) { mAxisID = axisId; Coord = coord; Curve = curve; }
    }

    public class BuildingStory
    {
    }
}
