/*
 * Load data for SAP2000 export. Each load records a load case id and a target id, either a node or
 * a frame, and subclasses cover gravity, settlement, nodal, distributed, trapezoidal, point and
 * temperature loads. Combinations reference cases and other combinations by id, each paired with a
 * factor by position.
 */
using System.Collections.Generic;
using Rhino.Geometry;
using ZenviNia.Structure.SAP;

namespace ZenviNia.Structure.StructLoads {
  public class StructLoad : StructObj {
    public int LoadCase;
    public int Target;
    /// <summary>
    /// Uses the parameterless base, so a load carries id 0 and an empty name unless a subclass sets
    /// one.
    /// </summary>
    public StructLoad(int loadCase, int target) { LoadCase = loadCase; Target = target; }
  }

  public class StructLoadCase : StructObj {
    public StructLoadCase(int id, string name) : base(id, name) { }
  }

  public class StructAnalysisCase : StructObj {
    public StructAnalysisCase(int id, string name) : base(id, name) { }
  }

  public class StructTask : StructObj {
    public List<SAPLoadCase> Cases = new List<SAPLoadCase>();
    public StructTask(int id, string name) : base(id, name) { }
  }

  public class StructLoadCaseCombination : StructObj {
    // SAP2000 combination types, same values as the API's ComboType.
    public enum Type { LinearAdditive, Envelope, AbsoluteAdditive, SRSS, RangeAdditive }
    /// <summary>
    /// mSAPLoadCases[i] pairs with mFactorsCases[i], and likewise for combinations; the constructor
    /// does not check that the counts match.
    /// </summary>
    public List<int> mSAPLoadCases;
    public List<double> mFactorsCases;
    public List<int> mSAPLoadCasesCombinations;
    public List<double> mFactorsCombos;
    public Type mType;
    public string mDescription;
    public StructLoadCaseCombination(int id, string name, Type type, List<StructAnalysisCase> cases, List<double> caseFactors, List<StructLoadCaseCombination> combos, List<double> comboFactors, string notes) : base(id, name) {
      mType = type;
      // Keeps only the ids of the given cases and combinations; null lists and null factor lists
      // become empty, and null notes become empty text.
      mSAPLoadCases = cases == null ? new List<int>() : cases.ConvertAll(c => c.cGUID);
      mFactorsCases = caseFactors ?? new List<double>();
      mSAPLoadCasesCombinations = combos == null ? new List<int>() : combos.ConvertAll(c => c.cGUID);
      mFactorsCombos = comboFactors ?? new List<double>();
      mDescription = notes ?? "";
    }
  }

  public class StructLoadGravity : StructLoad {
    public string Elements;
    public Vector3d Gravity;
    /// <summary>
    /// Gravity loads target no single object, so Target is 0 and the affected elements are given as
    /// text.
    /// </summary>
    public StructLoadGravity(string elems, int loadCase, Vector3d gravity) : base(loadCase, 0) { Elements = elems; Gravity = gravity; }
  }

  public class StructLoadSettlement : StructLoad {
    public DIRECTION Direction;
    public double Value;
    /// <summary>
    /// Target is 0 here too, and a null name is stored as empty.
    /// </summary>
    public StructLoadSettlement(string name, int loadCase, DIRECTION dir, double value) : base(loadCase, 0) { Name = name ?? ""; Direction = dir; Value = value; }
  }

  public class StructLoadNode : StructLoad {
    public Vector3d Force, Moment;
    /// <summary>
    /// Target holds the node id.
    /// </summary>
    public StructLoadNode(int loadCase, int node, Vector3d force, Vector3d moment) : base(loadCase, node) { Force = force; Moment = moment; }
  }

  public class StructLoadBeam : StructLoad {
    public AxisReference Axis;
    public bool Projected;
    public DIRECTION Direction;
    /// <summary>
    /// Target holds the frame id; the subclasses add the load values.
    /// </summary>
    public StructLoadBeam(int loadCase, int frame, AxisReference axis, bool projected, DIRECTION dir) : base(loadCase, frame) { Axis = axis; Projected = projected; Direction = dir; }
  }

  public class StructLoadBeamUDL : StructLoadBeam {
    public double Value;
    /// <summary>
    /// Takes the case as an object, unlike the other beam loads; a null case gives case id 0.
    /// </summary>
    public StructLoadBeamUDL(int frame, StructLoadCase loadCase, AxisReference axis, bool projected, DIRECTION dir, double value) : base(loadCase == null ? 0 : loadCase.cGUID, frame, axis, projected, dir) { Value = value; }
  }

  public class StructLoadBeamTrapezoidal : StructLoadBeam {
    public double Dist1, Value1, Dist2, Value2;
    /// <summary>
    /// Two distance and value pairs are stored as given, with no check on the order of Dist1 and
    /// Dist2.
    /// </summary>
    public StructLoadBeamTrapezoidal(int loadCase, int frame, AxisReference axis, bool projected, DIRECTION dir, double dist1, double value1, double dist2, double value2) : base(loadCase, frame, axis, projected, dir) {
      Dist1 = dist1; Value1 = value1; Dist2 = dist2; Value2 = value2;
    }
  }

  public class StructLoadBeamPoint : StructLoadBeam {
    public double Position, Value;
    public StructLoadBeamPoint(int loadCase, int frame, AxisReference axis, bool projected, DIRECTION dir, double position, double value) : base(loadCase, frame, axis, projected, dir) { Position = position; Value = value; }
  }

  public class StructLoadBeamTemp : StructLoad {
    public enum TYPE { Uniform, Gradient_Y, Gradient_Z }
    public double Temperature;
    public TYPE Kind;
    public StructLoadBeamTemp(int loadCase, int frame, double temperature, TYPE type) : base(loadCase, frame) { Temperature = temperature; Kind = type; }
  }
}
