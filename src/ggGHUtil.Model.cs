/*
 * Partial-class helpers: short members forwarding to the inform, licence-display and licence-check
 * routines; model creation through changeDatabase(0) only while gModel is null; and an
 * allocateNode overload that passes true as the final argument.
 */
using ZenviNia.Structure;

namespace ZenviNia {
  public partial class ggGHUtil {
    static bool aml => gInform;
    static void amo() => displayLicense();
    static void amp() => checkModelLicense();
    static void amq() => checkMemberLicense();
    static void allocateModel() {
      if (gModel == null)
        changeDatabase(0);
    }
    public static StructNode allocateNode(Rhino.Geometry.Point3d pt, StructNodeAttributes atts, Rhino.Geometry.Plane localAxis, int loID, int merge, double tol) {
      return allocateNode(pt, atts, localAxis, loID, merge, tol, true);
    }
    internal partial class ah {
      internal System.Collections.Generic.List<System.Collections.Generic.List<int>> amv = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
      internal System.Collections.Generic.List<System.Collections.Generic.List<int>> amu = new System.Collections.Generic.List<System.Collections.Generic.List<int>>();
    }
  }
}
