/*
 * Shared enums for the six degrees of freedom, global or local reference, and the Cartesian axes
 * numbered 0 to 2.
 */
namespace ZenviNia.Structure {
  public enum DIRECTION { X, Y, Z, XX, YY, ZZ }
  public enum AxisReference { GLOBAL, LOCAL }
  public enum CARTAXIS { X = 0, Y = 1, Z = 2 }
}
