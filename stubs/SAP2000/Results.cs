// Stand-in for SAP2000's analysis, results and design API (CSiAPIv1): running only marks the model as run; results and designs answer rows of zeros.
using System.Collections.Generic;
using System.Linq;
namespace CSiAPIv1;
using Row = Dictionary<string, string>;

public enum eItemTypeElm { ObjectElm = 0, Element = 1, GroupElm = 2, SelectionElm = 3 }

public partial class cSapModel {
  internal HashSet<string> Out = new HashSet<string>(), Disp = new HashSet<string>();
  public cAnalyze Analyze => new cAnalyze { m = this };
  public cAnalysisResults Results => new cAnalysisResults { m = this };
  public cDesignSteel DesignSteel => new cDesignSteel { m = this };
  public cDesignConcrete DesignConcrete => new cDesignConcrete { m = this };
  public cDatabaseTables DatabaseTables => new cDatabaseTables { m = this };
  public string GetModelFilename(bool IncludePath = true) => IncludePath ? Path : System.IO.Path.GetFileName(Path);
  // Results are table "Run" (a row per case run) and "Design"; unlocking deletes them, as in SAP2000.
  public int SetModelIsLocked(bool LockIt) {
    // Only unlocking acts here. LockIt true does nothing, unlike SAP2000, which locks the model,
    // so in this stub the model counts as locked only after RunAnalysis has recorded a case.
    if (!LockIt) { T.Remove("Run"); T.Remove("Design"); }
    return 0;
  }
  public bool GetModelIsLocked() => Tab("Run").Count > 0;

  // The objects of table t named, or of its type in group name; null when missing.
  internal string[] Objs(string t, string name, bool group) {
    if (!group) return Row(t, name) == null ? null : new[] { name };
    Row g = Row("Group", name);
    if (g == null) return null;
    int type = t == "Point" ? 1 : t == "Frame" ? 2 : 5;
    int[] ty = g.A<int>("I", 0);
    return g.A<string>("I", 1).Where((s, i) => ty[i] == type).ToArray();
  }
  // The cases of sel with results: cases run, combinations once anything ran.
  internal string[] Done(HashSet<string> sel) => sel.Where(c => Row("Run", c) != null || Row("Combo", c) != null).ToArray();

  // A zero row per object (t null: the model; "SectCut": every cut) and per case selected with results.
  internal int Rows(string t, string name, eItemTypeElm it, ref int n, ref string[] obj, ref string[] lc, ref string[] st, ref double[] sn, out double[] z) {
    z = null;
    // Element and SelectionElm are treated like ObjectElm, so Name is always read as an object
    // name. SAP2000 reads an element name for Element, and for SelectionElm it ignores Name and
    // uses the selection.
    string[] objs = t == null ? new[] { "" } : t == "SectCut" ? Tab(t).Keys.ToArray() : Objs(t, name, it == eItemTypeElm.GroupElm);
    if (!GetModelIsLocked() || objs == null) return 1;
    string[] cs = Done(Out);
    n = objs.Length * cs.Length;
    obj = objs.SelectMany(o => cs.Select(c => o)).ToArray();
    lc = objs.SelectMany(o => cs).ToArray();
    st = new string[n];
    sn = z = new double[n];
    return 0;
  }
}

public class cAnalyze : cPart {
  public int SetRunCaseFlag(string Name, bool Run, bool All = false) {
    if (!All && m.Row("Case", Name) == null) return 1;
    foreach (string c in All ? m.Tab("Case").Keys.ToArray() : new[] { Name }) m.Set("RunFlag", c, "Run", Run);
    return 0;
  }
  // Saves the model with its results, as SAP2000 does.
  public int RunAnalysis() {
    // No analysis runs: each case flagged to run, or with no flag, only gets a row in Run. SAP2000
    // fails when the model has no file path, but here an unsaved model runs and is simply not
    // saved.
    m.SetModelIsLocked(false);
    foreach (string c in m.Tab("Case").Keys.ToArray())
      if (m.Row("RunFlag", c)?.V<bool>("Run") ?? true) m.Set("Run", c);
    return m.Path == "" ? 0 : m.Save(m.Path);
  }
}

public class cAnalysisResultsSetup : cPart {
  public int DeselectAllCasesAndCombosForOutput() { m.Out.Clear(); return 0; }
  public int SetCaseSelectedForOutput(string Name, bool Selected = true) => Sel("Case", Name, Selected);
  public int SetComboSelectedForOutput(string Name, bool Selected = true) => Sel("Combo", Name, Selected);
  int Sel(string t, string Name, bool s) {
    if (m.Row(t, Name) == null) return 1;
    if (s) m.Out.Add(Name); else m.Out.Remove(Name);
    return 0;
  }
}

public class cAnalysisResults : cPart {
  public cAnalysisResultsSetup Setup => new cAnalysisResultsSetup { m = m };
  public int JointDispl(string Name, eItemTypeElm ItemTypeElm, ref int NumberResults, ref string[] Obj, ref string[] Elm, ref string[] LoadCase, ref string[] StepType, ref double[] StepNum,
    ref double[] U1, ref double[] U2, ref double[] U3, ref double[] R1, ref double[] R2, ref double[] R3) {
    int r = m.Rows("Point", Name, ItemTypeElm, ref NumberResults, ref Obj, ref LoadCase, ref StepType, ref StepNum, out var z);
    Elm = Obj;
    U1 = U2 = U3 = R1 = R2 = R3 = z;
    return r;
  }
  public int JointVel(string Name, eItemTypeElm ItemTypeElm, ref int NumberResults, ref string[] Obj, ref string[] Elm, ref string[] LoadCase, ref string[] StepType, ref double[] StepNum,
    ref double[] U1, ref double[] U2, ref double[] U3, ref double[] R1, ref double[] R2, ref double[] R3)
    => JointDispl(Name, ItemTypeElm, ref NumberResults, ref Obj, ref Elm, ref LoadCase, ref StepType, ref StepNum, ref U1, ref U2, ref U3, ref R1, ref R2, ref R3);
  public int JointAcc(string Name, eItemTypeElm ItemTypeElm, ref int NumberResults, ref string[] Obj, ref string[] Elm, ref string[] LoadCase, ref string[] StepType, ref double[] StepNum,
    ref double[] U1, ref double[] U2, ref double[] U3, ref double[] R1, ref double[] R2, ref double[] R3)
    => JointDispl(Name, ItemTypeElm, ref NumberResults, ref Obj, ref Elm, ref LoadCase, ref StepType, ref StepNum, ref U1, ref U2, ref U3, ref R1, ref R2, ref R3);
  public int JointReact(string Name, eItemTypeElm ItemTypeElm, ref int NumberResults, ref string[] Obj, ref string[] Elm, ref string[] LoadCase, ref string[] StepType, ref double[] StepNum,
    ref double[] F1, ref double[] F2, ref double[] F3, ref double[] M1, ref double[] M2, ref double[] M3)
    => JointDispl(Name, ItemTypeElm, ref NumberResults, ref Obj, ref Elm, ref LoadCase, ref StepType, ref StepNum, ref F1, ref F2, ref F3, ref M1, ref M2, ref M3);
  public int BaseReact(ref int NumberResults, ref string[] LoadCase, ref string[] StepType, ref double[] StepNum,
    ref double[] Fx, ref double[] Fy, ref double[] Fz, ref double[] Mx, ref double[] ParamMy, ref double[] Mz, ref double gx, ref double gy, ref double gz) {
    string[] o = null;
    int r = m.Rows(null, "", 0, ref NumberResults, ref o, ref LoadCase, ref StepType, ref StepNum, out var z);
    Fx = Fy = Fz = Mx = ParamMy = Mz = z;
    gx = gy = gz = 0;
    return r;
  }
  /// <summary>
  /// There is one row per frame and case, at station 0, whereas SAP2000 gives a row for each output
  /// station along the frame.
  /// </summary>
  public int FrameForce(string Name, eItemTypeElm ItemTypeElm, ref int NumberResults, ref string[] Obj, ref double[] ObjSta, ref string[] Elm, ref double[] ElmSta,
    ref string[] LoadCase, ref string[] StepType, ref double[] StepNum, ref double[] P, ref double[] V2, ref double[] V3, ref double[] T, ref double[] M2, ref double[] M3) {
    int r = m.Rows("Frame", Name, ItemTypeElm, ref NumberResults, ref Obj, ref LoadCase, ref StepType, ref StepNum, out var z);
    Elm = Obj;
    ObjSta = ElmSta = P = V2 = V3 = T = M2 = M3 = z;
    return r;
  }
  public int AreaForceShell(string Name, eItemTypeElm ItemTypeElm, ref int NumberResults, ref string[] Obj, ref string[] Elm, ref string[] PointElm,
    ref string[] LoadCase, ref string[] StepType, ref double[] StepNum, ref double[] F11, ref double[] F22, ref double[] F12, ref double[] FMax, ref double[] FMin,
    ref double[] FAngle, ref double[] FVM, ref double[] M11, ref double[] M22, ref double[] M12, ref double[] MMax, ref double[] MMin, ref double[] MAngle,
    ref double[] V13, ref double[] V23, ref double[] VMax, ref double[] VAngle) {
    // There is one row per area and case, with PointElm set to the area name, whereas SAP2000
    // gives a row for each joint of each area element.
    int r = m.Rows("Area", Name, ItemTypeElm, ref NumberResults, ref Obj, ref LoadCase, ref StepType, ref StepNum, out var z);
    Elm = PointElm = Obj;
    F11 = F22 = F12 = FMax = FMin = FAngle = FVM = M11 = M22 = M12 = MMax = MMin = MAngle = V13 = V23 = VMax = VAngle = z;
    return r;
  }
  public int AreaStressShell(string Name, eItemTypeElm ItemTypeElm, ref int NumberResults, ref string[] Obj, ref string[] Elm, ref string[] PointElm,
    ref string[] LoadCase, ref string[] StepType, ref double[] StepNum, ref double[] S11Top, ref double[] S22Top, ref double[] S12Top, ref double[] SMaxTop,
    ref double[] SMinTop, ref double[] SAngleTop, ref double[] SVMTop, ref double[] S11Bot, ref double[] S22Bot, ref double[] S12Bot, ref double[] SMaxBot,
    ref double[] SMinBot, ref double[] SAngleBot, ref double[] SVMBot, ref double[] S13Avg, ref double[] S23Avg, ref double[] SMaxAvg, ref double[] SAngleAvg) {
    int r = m.Rows("Area", Name, ItemTypeElm, ref NumberResults, ref Obj, ref LoadCase, ref StepType, ref StepNum, out var z);
    Elm = PointElm = Obj;
    S11Top = S22Top = S12Top = SMaxTop = SMinTop = SAngleTop = SVMTop = S11Bot = S22Bot = S12Bot = SMaxBot = SMinBot = SAngleBot = SVMBot = S13Avg = S23Avg = SMaxAvg = SAngleAvg = z;
    return r;
  }
  public int AreaStrainShell(string Name, eItemTypeElm ItemTypeElm, ref int NumberResults, ref string[] Obj, ref string[] Elm, ref string[] PointElm,
    ref string[] LoadCase, ref string[] StepType, ref double[] StepNum, ref double[] e11Top, ref double[] e22Top, ref double[] g12Top, ref double[] eMaxTop,
    ref double[] eMinTop, ref double[] eAngleTop, ref double[] eVMTop, ref double[] e11Bot, ref double[] e22Bot, ref double[] g12Bot, ref double[] eMaxBot,
    ref double[] eMinBot, ref double[] eAngleBot, ref double[] eVMBot, ref double[] g13Avg, ref double[] g23Avg, ref double[] gMaxAvg, ref double[] gAngleAvg)
    => AreaStressShell(Name, ItemTypeElm, ref NumberResults, ref Obj, ref Elm, ref PointElm, ref LoadCase, ref StepType, ref StepNum, ref e11Top, ref e22Top, ref g12Top,
      ref eMaxTop, ref eMinTop, ref eAngleTop, ref eVMTop, ref e11Bot, ref e22Bot, ref g12Bot, ref eMaxBot, ref eMinBot, ref eAngleBot, ref eVMBot, ref g13Avg, ref g23Avg,
      ref gMaxAvg, ref gAngleAvg);
  public int SectionCutAnalysis(ref int NumberResults, ref string[] SCut, ref string[] LoadCase, ref string[] StepType, ref double[] StepNum,
    ref double[] F1, ref double[] F2, ref double[] F3, ref double[] M1, ref double[] M2, ref double[] M3) {
    int r = m.Rows("SectCut", "", 0, ref NumberResults, ref SCut, ref LoadCase, ref StepType, ref StepNum, out var z);
    F1 = F2 = F3 = M1 = M2 = M3 = z;
    return r;
  }
}

// Steel and concrete design: code and combinations in table "DesignSet", a finished design in "Design".
public class cDesign : cPart {
  internal string k;
  public int SetCode(string CodeName) => m.Set("DesignSet", k, "Code", CodeName);
  public int SetComboStrength(string Name, bool Selected) => Combo("S", Name, Selected);
  internal int Combo(string f, string Name, bool Selected) => m.Row("Combo", Name) == null ? 1 : m.Set("DesignSet", k + f + Name, "On", Selected);
  public int StartDesign() => m.GetModelIsLocked() ? m.Set("Design", k) : 1;
  public int VerifyPassed(ref int NumberItems, ref int n1, ref int n2, ref string[] MyName) {
    // Once a design has started this always reports that no frames failed and none were left
    // unchecked, whereas SAP2000 counts them from the design.
    if (m.Row("Design", k) == null) return 1;
    NumberItems = n1 = n2 = 0;
    MyName = new string[0];
    return 0;
  }
  // A row per frame named (or in group Name).
  internal int Sum(string Name, eItemType it, ref int n, ref string[] fr, ref double[] loc, out double[] z, out string[] combo, out string[] none) {
    fr = m.Objs("Frame", Name, it == eItemType.Group);
    z = null; combo = none = null;
    if (m.Row("Design", k) == null || fr == null) return 1;
    n = fr.Length;
    loc = z = new double[n];
    combo = none = Enumerable.Repeat("", n).ToArray();
    return 0;
  }
}

public class cDesignSteel : cDesign {
  public cDesignSteel() { k = "Steel"; }
  public int SetComboDeflection(string Name, bool Selected) => Combo("D", Name, Selected);
  public int GetSummaryResults(string Name, ref int NumberItems, ref string[] FrameName, ref double[] Ratio, ref int[] RatioType, ref double[] Location,
    ref string[] ComboName, ref string[] ErrorSummary, ref string[] WarningSummary, eItemType ItemType = eItemType.Objects) {
    int r = Sum(Name, ItemType, ref NumberItems, ref FrameName, ref Location, out Ratio, out ComboName, out ErrorSummary);
    WarningSummary = ErrorSummary;
    RatioType = new int[NumberItems];
    return r;
  }
}

public class cDesignConcrete : cDesign {
  public cDesignConcrete() { k = "Concrete"; }
  public int GetSummaryResultsBeam(string Name, ref int NumberItems, ref string[] FrameName, ref double[] Location, ref string[] TopCombo, ref double[] TopArea,
    ref string[] BotCombo, ref double[] BotArea, ref string[] VMajorCombo, ref double[] VMajorArea, ref string[] TLCombo, ref double[] TLArea, ref string[] TTCombo,
    ref double[] TTArea, ref string[] ErrorSummary, ref string[] WarningSummary, eItemType ItemType = eItemType.Objects) {
    int r = Sum(Name, ItemType, ref NumberItems, ref FrameName, ref Location, out TopArea, out TopCombo, out ErrorSummary);
    BotCombo = VMajorCombo = TLCombo = TTCombo = TopCombo;
    BotArea = VMajorArea = TLArea = TTArea = TopArea;
    WarningSummary = ErrorSummary;
    return r;
  }
  public int GetSummaryResultsColumn(string Name, ref int NumberItems, ref string[] FrameName, ref int[] MyOption, ref double[] Location, ref string[] PMMCombo,
    ref double[] PMMArea, ref double[] PMMRatio, ref string[] VMajorCombo, ref double[] AVMajor, ref string[] VMinorCombo, ref double[] AVMinor,
    ref string[] ErrorSummary, ref string[] WarningSummary, eItemType ItemType = eItemType.Objects) {
    int r = Sum(Name, ItemType, ref NumberItems, ref FrameName, ref Location, out PMMArea, out PMMCombo, out ErrorSummary);
    VMajorCombo = VMinorCombo = PMMCombo;
    PMMRatio = AVMajor = AVMinor = PMMArea;
    WarningSummary = ErrorSummary;
    MyOption = new int[NumberItems];
    return r;
  }
}

// Result tables: a zero record per object and case selected for display.
public class cDatabaseTables : cPart {
  /// <summary>
  /// Only these two table keys are known and any other key returns 1, whereas SAP2000 serves all of
  /// its database tables.
  /// </summary>
  static readonly Dictionary<string, string[]> Keys = new Dictionary<string, string[]> {
    ["Joint Displacements"] = new[] { "Point", "Joint OutputCase U1 U2 U3 R1 R2 R3" },
    ["Element Forces - Frames"] = new[] { "Frame", "Frame Station OutputCase P V2 V3 T M2 M3" },
  };
  public int SetLoadCasesSelectedForDisplay(ref string[] LoadCaseList) => Sel("Case", LoadCaseList);
  public int SetLoadCombinationsSelectedForDisplay(ref string[] LoadCombinationList) => Sel("Combo", LoadCombinationList);
  int Sel(string t, string[] l) {
    m.Disp.RemoveWhere(c => m.Row(t, c) != null);
    foreach (string c in l ?? new string[0]) if (m.Row(t, c) != null) m.Disp.Add(c);
    return 0;
  }
  public int GetTableForDisplayArray(string TableKey, ref string[] FieldKeyList, string GroupName, ref int TableVersion, ref string[] FieldsKeysIncluded,
    ref int NumberRecords, ref string[] TableData) {
    // FieldKeyList is ignored and every field of the table is returned, whereas SAP2000 returns
    // only the listed fields when the list is not empty.
    if (TableKey == null || !Keys.TryGetValue(TableKey, out string[] d) || !m.GetModelIsLocked()) return 1;
    string[] objs = string.IsNullOrEmpty(GroupName) ? m.Tab(d[0]).Keys.ToArray() : m.Objs(d[0], GroupName, true);
    if (objs == null) return 1;
    FieldsKeysIncluded = d[1].Split(' ');
    var data = new List<string>();
    foreach (string o in objs)
      foreach (string c in m.Done(m.Disp))
        data.AddRange(FieldsKeysIncluded.Select((f, i) => i == 0 ? o : f == "OutputCase" ? c : "0"));
    NumberRecords = data.Count / FieldsKeysIncluded.Length;
    TableData = data.ToArray();
    TableVersion = 1;
    return 0;
  }
}
