/*
 * Load records built on StructLoad: a prescribed translation and rotation at a node, and a
 * pressure value on one face of a shell area.
 */
using Rhino.Geometry;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia {
  // Node displacement (the node force load is StructLoadNode).
  public class StructLoadNodeDisplacement : StructLoad {
    public Vector3d Translation, Rotation;
    public StructLoadNodeDisplacement(int loadCase, int node, Vector3d translation, Vector3d rotation) : base(loadCase, node) { Translation = translation; Rotation = rotation; }
  }

  // Area face pressure.
  public class StructLoadAreaFace : StructLoad {
    public double Value;
    public AreaFace Face;
    /// <summary>
    /// Arguments come area first, but the base constructor receives them as load case, then area.
    /// </summary>
    public StructLoadAreaFace(int area, int loadCase, double value, AreaFace face) : base(loadCase, area) { Value = value; Face = face; }
  }
}
