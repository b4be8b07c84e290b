// Stand-in for the SAP2000 API (CSiAPIv1): load patterns, analysis cases and combinations.
using System.Collections.Generic;
namespace CSiAPIv1;
using Row = Dictionary<string, string>;

public class cLoadPatterns : cPart {
  public int Add(string Name, eLoadPatternType MyType, double SelfWTMultiplier = 0, bool AddAnalysisCase = true) {
    if (m.Row("Pattern", Name) != null) return 1;
    m.Set("Pattern", Name, "Type", MyType, "SW", SelfWTMultiplier);
    if (AddAnalysisCase && m.LoadCases.StaticLinear.SetCase(Name) == 0)
      m.Row("Case", Name).Put("L", 1, new[] { "Load" }, new[] { Name }, new[] { 1.0 });
    return 0;
  }
  public int GetNameList(ref int NumberNames, ref string[] MyName) => m.Names("Pattern", ref NumberNames, ref MyName);
  public int GetSelfWTMultiplier(string Name, ref double SelfWTMultiplier) {
    Row r = m.Row("Pattern", Name); if (r == null) return 1;
    SelfWTMultiplier = r.V<double>("SW");
    return 0;
  }
}

public class cLoadCases : cPart {
  public cCaseStaticLinear StaticLinear => new cCaseStaticLinear { m = m, ty = eLoadCaseType.LinearStatic };
  public cCaseStaticNonlinear StaticNonlinear => new cCaseStaticNonlinear { m = m, ty = eLoadCaseType.NonlinearStatic };
  public cCaseBuckling Buckling => new cCaseBuckling { m = m, ty = eLoadCaseType.Buckling };
  public cCaseModalEigen ModalEigen => new cCaseModalEigen { m = m, ty = eLoadCaseType.Modal, sub = 1 };
  public cCaseModalRitz ModalRitz => new cCaseModalRitz { m = m, ty = eLoadCaseType.Modal, sub = 2 };
  public cCaseResponseSpectrum ResponseSpectrum => new cCaseResponseSpectrum { m = m, ty = eLoadCaseType.ResponseSpectrum };
  public int GetNameList(ref int NumberNames, ref string[] MyName) => m.Names("Case", ref NumberNames, ref MyName);
  public int GetTypeOAPI(string Name, ref eLoadCaseType CaseType, ref int SubType) {
    Row r = m.Row("Case", Name); if (r == null) return 1;
    CaseType = r.V<eLoadCaseType>("Type"); SubType = r.V<int>("Sub");
    return 0;
  }
}

// A case row of the kind's type; parameters in fields f0, f1, ...; loads in list L.
public class cCase : cPart {
  internal eLoadCaseType ty;
  internal int sub;
  /// <summary>
  /// A getter that names a field letter answers 1 until the matching Set has run, whereas SAP2000
  /// gives the defaults that a new case starts with.
  /// </summary>
  internal Row R(string Name, string f = null) {
    Row r = m.Row("Case", Name);
    return r != null && r.V<int>("Type") == (int)ty && r.V<int>("Sub") == sub && (f == null || r.ContainsKey(f + 0)) ? r : null;
  }
  internal int Par(string Name, string f, params object[] v) {
    Row r = R(Name);
    for (int i = 0; r != null && i < v.Length; i++) r[f + i] = cSapModel.S(v[i]);
    return r == null ? 1 : 0;
  }
  internal int Lst(string Name, int n, params System.Array[] c) {
    R(Name)?.Put("L", n, c);
    return R(Name) == null ? 1 : 0;
  }
  public int SetCase(string Name) => m.Set("Case", Name, "Type", ty, "Sub", sub);
  public int SetInitialCase(string Name, string InitialCase) => Par(Name, "I", InitialCase);
  public int GetInitialCase(string Name, ref string InitialCase) {
    Row r = R(Name, "I"); if (r == null) return 1;
    InitialCase = r["I0"];
    return 0;
  }
}

public class cCaseStatic : cCase {
  public int SetLoads(string Name, int NumberLoads, ref string[] LoadType, ref string[] LoadName, ref double[] SF) => Lst(Name, NumberLoads, LoadType, LoadName, SF);
  public int GetLoads(string Name, ref int NumberLoads, ref string[] LoadType, ref string[] LoadName, ref double[] SF) {
    Row r = R(Name); if (r == null) return 1;
    NumberLoads = r.V<int>("L"); LoadType = r.A<string>("L", 0); LoadName = r.A<string>("L", 1); SF = r.A<double>("L", 2);
    return 0;
  }
}

public class cCaseStaticLinear : cCaseStatic { }

public class cCaseStaticNonlinear : cCaseStatic {
  public int SetGeometricNonlinearity(string Name, int NLGeomType) => Par(Name, "G", NLGeomType);
  public int GetGeometricNonlinearity(string Name, ref int NLGeomType) {
    Row r = R(Name, "G"); if (r == null) return 1;
    NLGeomType = r.V<int>("G0");
    return 0;
  }
  public int SetLoadApplication(string Name, int LoadControl, int DispType, double Displ, int Monitor, int DOF, string PointName, string GDispl)
    => Par(Name, "A", LoadControl, DispType, Displ, Monitor, DOF, PointName, GDispl);
  public int GetLoadApplication(string Name, ref int LoadControl, ref int DispType, ref double Displ, ref int Monitor, ref int DOF, ref string PointName, ref string GDispl) {
    Row r = R(Name, "A"); if (r == null) return 1;
    LoadControl = r.V<int>("A0"); DispType = r.V<int>("A1"); Displ = r.V<double>("A2"); Monitor = r.V<int>("A3"); DOF = r.V<int>("A4"); PointName = r["A5"]; GDispl = r["A6"];
    return 0;
  }
  // Not kept (nor the RS modal/directional combination): answer "not set".
  public int GetSolControlParameters(string Name, ref int MaxTotalSteps, ref int MaxFailedSubSteps, ref int MaxIterCS, ref int MaxIterNR, ref double TolConvD, ref bool UseEventStepping, ref double TolEventD, ref int MaxLineSearchPerIter, ref double TolLineSearch, ref double LineSearchStepFact) => 1;
  public int GetTargetForceParameters(string Name, ref double TolConvF, ref int MaxIter, ref double AccelFact, ref bool NoStop) => 1;
  public int SetHingeUnloading(string Name, int UnloadType) => Par(Name, "H", UnloadType);
  public int GetHingeUnloading(string Name, ref int UnloadType) {
    Row r = R(Name, "H"); if (r == null) return 1;
    UnloadType = r.V<int>("H0");
    return 0;
  }
}

public class cCaseBuckling : cCaseStatic {
  public int SetParameters(string Name, int NumberModes, double EigenTol) => Par(Name, "P", NumberModes, EigenTol);
  public int GetParameters(string Name, ref int NumberModes, ref double EigenTol) {
    Row r = R(Name, "P"); if (r == null) return 1;
    NumberModes = r.V<int>("P0"); EigenTol = r.V<double>("P1");
    return 0;
  }
}

public class cCaseModal : cCase {
  public int SetNumberModes(string Name, int MaxModes, int MinModes) => Par(Name, "N", MaxModes, MinModes);
  public int GetNumberModes(string Name, ref int MaxModes, ref int MinModes) {
    Row r = R(Name, "N"); if (r == null) return 1;
    MaxModes = r.V<int>("N0"); MinModes = r.V<int>("N1");
    return 0;
  }
}

public class cCaseModalEigen : cCaseModal {
  public int SetLoads(string Name, int NumberLoads, ref string[] LoadType, ref string[] LoadName, ref double[] TargetPar, ref bool[] StaticCorrect) => Lst(Name, NumberLoads, LoadType, LoadName, TargetPar, StaticCorrect);
  public int GetLoads(string Name, ref int NumberLoads, ref string[] LoadType, ref string[] LoadName, ref double[] TargetPar, ref bool[] StaticCorrect) {
    Row r = R(Name); if (r == null) return 1;
    NumberLoads = r.V<int>("L"); LoadType = r.A<string>("L", 0); LoadName = r.A<string>("L", 1); TargetPar = r.A<double>("L", 2); StaticCorrect = r.A<bool>("L", 3);
    return 0;
  }
  public int SetParameters(string Name, double EigenShiftFreq, double EigenCutOff, double EigenTol, int AllowAutoFreqShift) => Par(Name, "P", EigenShiftFreq, EigenCutOff, EigenTol, AllowAutoFreqShift);
  public int GetParameters(string Name, ref double EigenShiftFreq, ref double EigenCutOff, ref double EigenTol, ref int AllowAutoFreqShift) {
    Row r = R(Name, "P"); if (r == null) return 1;
    EigenShiftFreq = r.V<double>("P0"); EigenCutOff = r.V<double>("P1"); EigenTol = r.V<double>("P2"); AllowAutoFreqShift = r.V<int>("P3");
    return 0;
  }
}

public class cCaseModalRitz : cCaseModal {
  public int SetLoads(string Name, int NumberLoads, ref string[] LoadType, ref string[] LoadName, ref int[] RitzMaxCyc, ref double[] TargetPar) => Lst(Name, NumberLoads, LoadType, LoadName, RitzMaxCyc, TargetPar);
  public int GetLoads(string Name, ref int NumberLoads, ref string[] LoadType, ref string[] LoadName, ref int[] RitzMaxCyc, ref double[] TargetPar) {
    Row r = R(Name); if (r == null) return 1;
    NumberLoads = r.V<int>("L"); LoadType = r.A<string>("L", 0); LoadName = r.A<string>("L", 1); RitzMaxCyc = r.A<int>("L", 2); TargetPar = r.A<double>("L", 3);
    return 0;
  }
}

public class cCaseResponseSpectrum : cCase {
  public int SetLoads(string Name, int NumberLoads, ref string[] LoadName, ref string[] Func, ref double[] SF, ref string[] CSys, ref double[] Ang) => Lst(Name, NumberLoads, LoadName, Func, SF, CSys, Ang);
  public int GetLoads(string Name, ref int NumberLoads, ref string[] LoadName, ref string[] Func, ref double[] SF, ref string[] CSys, ref double[] Ang) {
    Row r = R(Name); if (r == null) return 1;
    NumberLoads = r.V<int>("L"); LoadName = r.A<string>("L", 0); Func = r.A<string>("L", 1); SF = r.A<double>("L", 2); CSys = r.A<string>("L", 3); Ang = r.A<double>("L", 4);
    return 0;
  }
  public int SetModalCase(string Name, string ModalCase) => Par(Name, "M", ModalCase);
  public int GetModalCase(string Name, ref string ModalCase) {
    Row r = R(Name, "M"); if (r == null) return 1;
    ModalCase = r["M0"];
    return 0;
  }
  public int GetModalComb(string Name, ref int MyType, ref double F1, ref double F2, ref double Td) => 1;
  public int GetDirComb(string Name, ref int MyType, ref double SF) => 1;
  public int SetDampConstant(string Name, double Damp) => Par(Name, "K", Damp);
  public int GetDampConstant(string Name, ref double Damp) {
    Row r = R(Name, "K"); if (r == null) return 1;
    Damp = r.V<double>("K0");
    return 0;
  }
  public int SetEccentricity(string Name, double Eccen) => Par(Name, "E", Eccen);
  public int GetEccentricity(string Name, ref double Eccen) {
    Row r = R(Name, "E"); if (r == null) return 1;
    Eccen = r.V<double>("E0");
    return 0;
  }
}

public class cCombo : cPart {
  public int Add(string Name, int ComboType) => m.Row("Combo", Name) != null ? 1 : m.Set("Combo", Name, "Type", ComboType, "Note", "");
  public int GetNameList(ref int NumberNames, ref string[] MyName) => m.Names("Combo", ref NumberNames, ref MyName);
  public int GetTypeOAPI(string Name, ref int ComboType) {
    Row r = m.Row("Combo", Name); if (r == null) return 1;
    ComboType = r.V<int>("Type");
    return 0;
  }
  public int SetNote(string Name, string Note) => m.Row("Combo", Name) == null ? 1 : m.Set("Combo", Name, "Note", Note);
  public int GetNote(string Name, ref string Note) {
    Row r = m.Row("Combo", Name); if (r == null) return 1;
    Note = r["Note"];
    return 0;
  }
  public int SetCaseList(string Name, ref eCNameType CNameType, string CName, double SF) {
    Row r = m.Row("Combo", Name);
    if (r == null || m.Row(CNameType == eCNameType.LoadCase ? "Case" : "Combo", CName) == null) return 1;
    r.Add("C", CNameType, CName, SF);
    return 0;
  }
  public int GetCaseList(string Name, ref int NumberItems, ref eCNameType[] CNameType, ref string[] CName, ref double[] SF) {
    Row r = m.Row("Combo", Name); if (r == null) return 1;
    NumberItems = r.V<int>("C"); CNameType = r.A<eCNameType>("C", 0); CName = r.A<string>("C", 1); SF = r.A<double>("C", 2);
    return 0;
  }
}
