/*
 * Load patterns, analysis cases and area loads in SAP2000 terms. Every analysis case derives from
 * SAPLoadCase, which holds patterns, their factors and an optional initial case, and each kind
 * adds its own options through small records. Modal cases carry their applied loads, and a
 * response spectrum case points to the modal case it uses. The area loads all build on StructLoad
 * with a load case and an area id.
 */
using System.Collections.Generic;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure.SAP {
  public class SAPLoadPattern : StructLoadCase {
    public double SelfWeight;
    /// <summary>
    /// The self-weight multiplier defaults to 0.
    /// </summary>
    public SAPLoadPattern(int id, string name, double selfWeight = 0) : base(id, name) { SelfWeight = selfWeight; }
  }

  public class SAPLoadCase : StructAnalysisCase {
    public int TaskID;   // owning task id (TaskManager)
    public List<SAPLoadPattern> Patterns;
    public List<double> Factors;
    public SAPLoadCase InitialCase;
    /// <summary>
    /// Every analysis case is created with id 0; null lists become empty, and a null initial case
    /// means none.
    /// </summary>
    public SAPLoadCase(string name, List<SAPLoadPattern> patterns, List<double> factors, SAPLoadCase initialCase = null) : base(0, name) {
      Patterns = patterns ?? new List<SAPLoadPattern>();
      Factors = factors ?? new List<double>();
      InitialCase = initialCase;
    }
  }

  public class SAPLoadCaseStatic : SAPLoadCase {
    public SAPLoadCaseStatic(string name, List<SAPLoadPattern> patterns, List<double> factors) : base(name, patterns, factors) { }
  }

  public enum SAPGeometricNonLinearity { None, PDelta, PDeltaLargeDisplacements }
  public enum SAPHingeUnloading { UnloadEntireStructure, ApplyLocalRedistribution, RestartUsingSecantStiffness }

  public class SAPFullLoadApplicationControl {
    public enum DOF { U1, U2, U3, R1, R2, R3 }
    public IStructNode MonitorNode;
    public DOF Dof;
    public SAPFullLoadApplicationControl(IStructNode monitorNode, DOF dof) { MonitorNode = monitorNode; Dof = dof; }
  }

  public class SAPNonLinearSolutionOptions {
    public int MaxTotalSteps, MaxNullSteps, MaxIterations, MaxIterationsCS, LimitPivotType;
    public double MinConvTolerance, NumberEventsAllowed, MinLimitTolerance, StiffnessScaleFactor;
    public bool NegativePivotCheck;
    /// <summary>
    /// The arguments come in a different order from the fields; each is copied to the field of the
    /// same name.
    /// </summary>
    public SAPNonLinearSolutionOptions(int maxTotalSteps, int maxNullSteps, int maxIterations, int maxIterationsCS, double minConvTolerance, bool negativePivotCheck, double numberEventsAllowed, int limitPivotType, double minLimitTolerance, double stiffnessScaleFactor) {
      MaxTotalSteps = maxTotalSteps; MaxNullSteps = maxNullSteps; MaxIterations = maxIterations; MaxIterationsCS = maxIterationsCS;
      MinConvTolerance = minConvTolerance; NegativePivotCheck = negativePivotCheck; NumberEventsAllowed = numberEventsAllowed;
      LimitPivotType = limitPivotType; MinLimitTolerance = minLimitTolerance; StiffnessScaleFactor = stiffnessScaleFactor;
    }
  }

  public class SAPTargetForceOptions {
    public double TargetForce, LoadErrorTolerance;
    public int DirectionUsed;
    public bool AdjustStiffness;
    public SAPTargetForceOptions(double targetForce, int directionUsed, double loadErrorTolerance, bool adjustStiffness) {
      TargetForce = targetForce; DirectionUsed = directionUsed; LoadErrorTolerance = loadErrorTolerance; AdjustStiffness = adjustStiffness;
    }
  }

  public class SAPLoadCaseNonLinear : SAPLoadCase {
    public SAPGeometricNonLinearity GeometricNonLinearity;
    public SAPFullLoadApplicationControl LoadApplication;
    public SAPNonLinearSolutionOptions SolutionOptions;
    public SAPTargetForceOptions TargetForce;
    public SAPHingeUnloading HingeUnloading;
    /// <summary>
    /// The initial case is typed as nonlinear, so only a nonlinear case can be chained in here.
    /// </summary>
    public SAPLoadCaseNonLinear(string name, SAPGeometricNonLinearity geo, SAPLoadCaseNonLinear initialCase, SAPFullLoadApplicationControl fullLoad, SAPNonLinearSolutionOptions solOpts, SAPTargetForceOptions target, SAPHingeUnloading unloading, List<SAPLoadPattern> patterns, List<double> factors) : base(name, patterns, factors, initialCase) {
      GeometricNonLinearity = geo; LoadApplication = fullLoad; SolutionOptions = solOpts; TargetForce = target; HingeUnloading = unloading;
    }
  }

  public class SAPLoadCaseBuckling : SAPLoadCase {
    public int NumberModes;
    public double EigenTolerance;
    /// <summary>
    /// Mode count and eigen tolerance are stored as given.
    /// </summary>
    public SAPLoadCaseBuckling(string name, List<SAPLoadPattern> patterns, List<double> factors, int numberModes, double eigenTol, SAPLoadCase initialCase) : base(name, patterns, factors, initialCase) {
      NumberModes = numberModes; EigenTolerance = eigenTol;
    }
  }

  public class SAPResponseAnalysisAppliedLoad {
    public enum SAPAPPLIEDLOADTYPE { Accel, Load, Link }
    /// <summary>
    /// ReadAxisNotation relies on this order: U1 to U3 are 0 to 2, and R1 to R3 are 3 to 5.
    /// </summary>
    public enum DIRECTION { U1, U2, U3, R1, R2, R3 }
    public DIRECTION Direction;
    // SAP names accelerations UX..RZ (global) or U1..R3 (local); anything else reads as U1.
    public static DIRECTION ReadAxisNotation(string s) {
      // Anything but exactly two characters falls back to U1.
      if (s == null || s.Length != 2) return DIRECTION.U1;
      // Upper-casing lets "ux" read the same as "UX".
      s = s.ToUpperInvariant();
      // The position in XYZ123 picks the axis after % 3: X and 1 give 0, Y and 2 give 1, Z and 3
      // give 2.
      int i = "XYZ123".IndexOf(s[1]);
      if (i < 0 || (s[0] != 'U' && s[0] != 'R')) return DIRECTION.U1;
      // R adds 3, so "RY" gives 1 + 3, which is R2, and "U3" gives 5 % 3 = 2, which is U3.
      return (DIRECTION)(i % 3 + (s[0] == 'R' ? 3 : 0));
    }
  }

  public class SAPModalCaseAppliedLoad : SAPResponseAnalysisAppliedLoad {
    public SAPAPPLIEDLOADTYPE Type;
    public string LoadPattern;
    public int MaxCycles;
    public bool StaticCorrection;
    public double TargetMassPct;
    public SAPModalCaseAppliedLoad(SAPAPPLIEDLOADTYPE type, DIRECTION dir, string loadPattern, int maxCycles, bool staticCorrection, double targetMassPct) {
      // Direction is stored in the base class field.
      Type = type; Direction = dir; LoadPattern = loadPattern; MaxCycles = maxCycles; StaticCorrection = staticCorrection; TargetMassPct = targetMassPct;
    }
  }

  public class SAPResponseSpectrumAppliedLoad : SAPResponseAnalysisAppliedLoad {
    public string Function;
    public double ScaleFactor, Angle;
    public SAPResponseSpectrumAppliedLoad(string spectrumName, double scaleFactor, double angle, DIRECTION dir) {
      Function = spectrumName; ScaleFactor = scaleFactor; Angle = angle; Direction = dir;
    }
  }

  public class SAPLoadCaseModal : SAPLoadCase {
    public int MaxModes, MinModes;
    public List<SAPModalCaseAppliedLoad> Loads;
    /// <summary>
    /// Modal cases pass no patterns or factors, so both lists start empty.
    /// </summary>
    public SAPLoadCaseModal(string name, int maxModes, int minModes, SAPLoadCase initialCase, List<SAPModalCaseAppliedLoad> loads) : base(name, null, null, initialCase) {
      MaxModes = maxModes; MinModes = minModes; Loads = loads ?? new List<SAPModalCaseAppliedLoad>();
    }
  }

  public class SAPLoadCaseModalRitz : SAPLoadCaseModal {
    public SAPLoadCaseModalRitz(string name, int maxModes, int minModes, SAPLoadCase initialCase, List<SAPModalCaseAppliedLoad> loads) : base(name, maxModes, minModes, initialCase, loads) { }
  }

  public class SAPLoadCaseModalEigen : SAPLoadCaseModal {
    public double CutOffFrequency, MaxFrequency, Tolerance;
    public bool AutoShift;
    /// <summary>
    /// Cut-off and maximum frequency, tolerance and auto-shift are stored as given.
    /// </summary>
    public SAPLoadCaseModalEigen(string name, int maxModes, int minModes, double cutOffFreq, double maxFreq, double tol, bool autoShift, SAPLoadCase initialCase, List<SAPModalCaseAppliedLoad> loads) : base(name, maxModes, minModes, initialCase, loads) {
      CutOffFrequency = cutOffFreq; MaxFrequency = maxFreq; Tolerance = tol; AutoShift = autoShift;
    }
  }

  public class SAPResponseSpectrumModalCombOptions {
    // API values start at 1, these at 0.
    public enum ModalCombType { CQC, SRSS, Absolute, GMC, NRC10Percent, DoubleSum }
    public enum DirectionalCombination { SRSS, Absolute, ScaledAbsolute }
    public ModalCombType Type;
    public double F1, F2, Td, DirCombScale;
    public DirectionalCombination DirComb;
    public SAPResponseSpectrumModalCombOptions(ModalCombType type, double f1, double f2, double td, DirectionalCombination dirComb, double dirCombScale) {
      Type = type; F1 = f1; F2 = f2; Td = td; DirComb = dirComb; DirCombScale = dirCombScale;
    }
  }

  public class SAPLoadCaseResponseSpectrum : SAPLoadCase {
    public SAPResponseSpectrumModalCombOptions CombOptions;
    public SAPLoadCaseModal ModalCase;
    public List<SAPResponseSpectrumAppliedLoad> Loads;
    public double Eccentricity, Damping;
    /// <summary>
    /// No initial case and no patterns or factors; only the spectrum loads and the modal case.
    /// </summary>
    public SAPLoadCaseResponseSpectrum(string name, SAPResponseSpectrumModalCombOptions combOptions, SAPLoadCaseModal modalCase, List<SAPResponseSpectrumAppliedLoad> loads, double eccentricity, double damping) : base(name, null, null) {
      CombOptions = combOptions; ModalCase = modalCase; Loads = loads ?? new List<SAPResponseSpectrumAppliedLoad>(); Eccentricity = eccentricity; Damping = damping;
    }
  }

  // Shell face of a pressure load, with the API's face numbers.
  public enum AreaFace { Bottom = -1, Top = -2 }

  public class SAPLoadAreaUniform : StructLoad {
    public double Value;
    public AxisReference Axis;
    public bool Projected;
    public CARTAXIS Direction;
    /// <summary>
    /// Area comes before load case here, while the base takes load case first.
    /// </summary>
    public SAPLoadAreaUniform(int area, int loadCase, double value, AxisReference axis, bool projected, CARTAXIS dir) : base(loadCase, area) {
      Value = value; Axis = axis; Projected = projected; Direction = dir;
    }
  }

  public class SAPLoadAreaToFrame : StructLoad {
    public double Value;
    public bool TwoWay;
    public AxisReference Axis;
    public bool Projected;
    public CARTAXIS Direction;
    /// <summary>
    /// Same argument order as the uniform area load, with the TwoWay flag added.
    /// </summary>
    public SAPLoadAreaToFrame(int area, int loadCase, double value, bool twoWay, AxisReference axis, bool projected, CARTAXIS dir) : base(loadCase, area) {
      Value = value; TwoWay = twoWay; Axis = axis; Projected = projected; Direction = dir;
    }
  }

  public class SAPLoadWindPressure : StructLoad {
    public double Cp;
    public bool Windward;
    /// <summary>
    /// Stores a pressure coefficient and whether the face is windward, again with the area before
    /// the load case.
    /// </summary>
    public SAPLoadWindPressure(int area, int loadCase, double cp, bool windward) : base(loadCase, area) { Cp = cp; Windward = windward; }
  }
}
