// Stand-in for the SAP2000 API (CSiAPIv1): the model object, whose one table store answers every API class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
namespace CSiAPIv1;
using Row = Dictionary<string, string>;

public class cPart { internal cSapModel m; }

public partial class cSapModel {
  const string Head = "CSiAPIv1 stand-in model";
  internal Dictionary<string, Dictionary<string, Row>> T = new Dictionary<string, Dictionary<string, Row>>();
  internal eUnits U = eUnits.N_m_C;
  internal string Path = "";
  public cFile File => new cFile { m = this };
  public cPropMaterial PropMaterial => new cPropMaterial { m = this };
  public cPropFrame PropFrame => new cPropFrame { m = this };
  public cPropArea PropArea => new cPropArea { m = this };
  public cPointObj PointObj => new cPointObj { m = this };
  public cFrameObj FrameObj => new cFrameObj { m = this };
  public cAreaObj AreaObj => new cAreaObj { m = this };
  public cSolidObj SolidObj => new cSolidObj { m = this };
  public cLinkObj LinkObj => new cLinkObj { m = this };
  public cCableObj CableObj => new cCableObj { m = this };
  public cTendonObj TendonObj => new cTendonObj { m = this };
  public cPropLink PropLink => new cPropLink { m = this };
  public cPropCable PropCable => new cPropCable { m = this };
  public cPropTendon PropTendon => new cPropTendon { m = this };
  public cConstraint ConstraintDef => new cConstraint { m = this };
  public cGroup GroupDef => new cGroup { m = this };
  public cLoadPatterns LoadPatterns => new cLoadPatterns { m = this };
  public cLoadCases LoadCases => new cLoadCases { m = this };
  public cCombo RespCombo => new cCombo { m = this };

  public int InitializeNewModel(eUnits Units = eUnits.N_m_C) { T.Clear(); Path = ""; U = Units; return 0; }
  public int SetPresentUnits(eUnits Units) { U = Units; return 0; }
  public eUnits GetPresentUnits() => U;

  internal Dictionary<string, Row> Tab(string t) {
    if (!T.TryGetValue(t, out var d)) T[t] = d = new Dictionary<string, Row>();
    return d;
  }
  internal Row Row(string t, string k) => k != null && Tab(t).TryGetValue(k, out var r) ? r : null;
  internal Row Mk(string t, string k, params object[] fv) {
    Row r = Row(t, k);
    if (r == null) Tab(t)[k] = r = new Row();
    for (int i = 0; i < fv.Length; i += 2) r[(string)fv[i]] = S(fv[i + 1]);
    return r;
  }
  internal int Set(string t, string k, params object[] fv) { Mk(t, k, fv); return 0; }
  internal int Names(string t, ref int n, ref string[] names) {
    names = Tab(t).Keys.ToArray();
    n = names.Length;
    return 0;
  }
  internal string NewName(string t, string user) {
    if (!string.IsNullOrEmpty(user) && Row(t, user) == null) return user;
    int i = Tab(t).Count + 1;
    while (Row(t, i.ToString()) != null) i++;
    return i.ToString();
  }
  // The loads in list f of the object named (or of those of this type in the group named), object name first.
  internal List<string[]> Loads(string t, int type, string name, eItemType it, string f) {
    IEnumerable<string> objs = new[] { name };
    if (it == eItemType.Group) {
      Row g = Row("Group", name);
      if (g == null) return null;
      int[] ty = g.A<int>("I", 0);
      objs = g.A<string>("I", 1).Where((s, i) => ty[i] == type);
    } else if (Row(t, name) == null) return null;
    var l = new List<string[]>();
    foreach (string o in objs) {
      Row r = Row(t, o);
      for (int i = 0; r != null && i < r.V<int>(f); i++) {
        var a = new List<string> { o };
        for (int j = 0; r.ContainsKey(f + i + "." + j); j++) a.Add(r[f + i + "." + j]);
        l.Add(a.ToArray());
      }
    }
    return l;
  }

  /// <summary>
  /// Save writes the tables as tab-separated text under a header line, not as a SAP2000 model file,
  /// so only files written by this stub can be opened again.
  /// </summary>
  internal int Save(string p) {
    if (string.IsNullOrEmpty(p)) return 1;
    var lines = new List<string> { Head, ((int)U).ToString() };
    foreach (var t in T)
      foreach (var r in t.Value)
        lines.Add(t.Key + "\t" + r.Key + string.Concat(r.Value.Select(f => "\t" + f.Key + "=" + f.Value)));
    System.IO.File.WriteAllLines(p, lines);
    Path = p;
    return 0;
  }
  /// <summary>
  /// Open reads back only the text that Save writes. Any file whose first line is not that header
  /// returns 1, including a model file saved by SAP2000 itself.
  /// </summary>
  internal int Open(string p) {
    if (!System.IO.File.Exists(p)) return 1;
    string[] lines = System.IO.File.ReadAllLines(p);
    if (lines.Length < 2 || lines[0] != Head) return 1;
    T.Clear();
    U = (eUnits)int.Parse(lines[1]);
    foreach (string[] c in lines.Skip(2).Select(l => l.Split('\t'))) {
      Row r = Mk(c[0], c[1]);
      foreach (string f in c.Skip(2)) r[f.Substring(0, f.IndexOf('='))] = f.Substring(f.IndexOf('=') + 1);
    }
    Path = p;
    return 0;
  }

  internal static readonly CultureInfo CI = CultureInfo.InvariantCulture;
  internal static string S(object o) => o is double d ? d.ToString("R", CI) : o is Enum ? Convert.ToInt32(o).ToString() : o is Array a ? string.Join(" ", a.Cast<object>().Select(S)) : Convert.ToString(o, CI);
  internal static object P(string s, Type t) => t.IsEnum ? Enum.ToObject(t, int.Parse(s)) : Convert.ChangeType(s, t, CI);
}

// Fields of a row; list f keeps its count in f and item i's values in f + i + "." + j.
internal static class RowExt {
  internal static T V<T>(this Row r, string f) => r.TryGetValue(f, out var s) ? (T)cSapModel.P(s, typeof(T)) : default(T);
  internal static void Add(this Row r, string f, params object[] v) {
    int i = r.V<int>(f);
    for (int j = 0; j < v.Length; j++) r[f + i + "." + j] = cSapModel.S(v[j]);
    r[f] = (i + 1).ToString();
  }
  internal static void Put(this Row r, string f, int n, params Array[] c) {
    r[f] = "0";
    for (int i = 0; i < n; i++) r.Add(f, c.Select(a => a.GetValue(i)).ToArray());
  }
  internal static T[] A<T>(this Row r, string f, int j) => Enumerable.Range(0, r.V<int>(f)).Select(i => r.V<T>(f + i + "." + j)).ToArray();
  internal static T[] C<T>(this List<string[]> l, int j) => l.Select(x => (T)cSapModel.P(x[j], typeof(T))).ToArray();
}

public class cFile : cPart {
  public int NewBlank() { m.T.Clear(); m.Path = ""; return 0; }
  public int OpenFile(string FileName) => m.Open(FileName);
  public int Save(string FileName = "") => m.Save(string.IsNullOrEmpty(FileName) ? m.Path : FileName);
}

public class cPropMaterial : cPart {
  public int SetMaterial(string Name, eMatType MatType) => m.Set("Material", Name, "Type", MatType);
  public int GetNameList(ref int NumberNames, ref string[] MyName) => m.Names("Material", ref NumberNames, ref MyName);
}

public class cPropFrame : cPart {
  int Sec(string Name, eFramePropType t, string MatProp, double T3, double T2 = 0, double Tf = 0, double Tw = 0, double T2b = 0, double Tfb = 0)
    => m.Set("Section", Name, "Type", t, "Mat", MatProp, "T3", T3, "T2", T2, "Tf", Tf, "Tw", Tw, "T2b", T2b, "Tfb", Tfb);
  public int SetISection(string Name, string MatProp, double T3, double T2, double Tf, double Tw, double T2b, double Tfb) => Sec(Name, eFramePropType.I, MatProp, T3, T2, Tf, Tw, T2b, Tfb);
  public int SetChannel(string Name, string MatProp, double T3, double T2, double Tf, double Tw) => Sec(Name, eFramePropType.Channel, MatProp, T3, T2, Tf, Tw);
  public int SetTee(string Name, string MatProp, double T3, double T2, double Tf, double Tw) => Sec(Name, eFramePropType.T, MatProp, T3, T2, Tf, Tw);
  public int SetAngle(string Name, string MatProp, double T3, double T2, double Tf, double Tw) => Sec(Name, eFramePropType.Angle, MatProp, T3, T2, Tf, Tw);
  public int SetTube(string Name, string MatProp, double T3, double T2, double Tf, double Tw) => Sec(Name, eFramePropType.Box, MatProp, T3, T2, Tf, Tw);
  public int SetPipe(string Name, string MatProp, double T3, double TW) => Sec(Name, eFramePropType.Pipe, MatProp, T3, 0, 0, TW);
  public int SetRectangle(string Name, string MatProp, double T3, double T2) => Sec(Name, eFramePropType.Rectangular, MatProp, T3, T2);
  public int SetCircle(string Name, string MatProp, double T3) => Sec(Name, eFramePropType.Circle, MatProp, T3);
  /// <summary>
  /// Only the material, T3 and T2 are kept. Area, shear areas, torsion, inertias, section and
  /// plastic moduli and radii of gyration are ignored, whereas SAP2000 stores them as the section's
  /// properties.
  /// </summary>
  public int SetGeneral(string Name, string MatProp, double T3, double T2, double Area, double As2, double As3, double Torsion, double I22, double I33, double S22, double S33, double Z22, double Z33, double R22, double R33)
    => Sec(Name, eFramePropType.General, MatProp, T3, T2);
  public int GetMaterial(string Name, ref string PropName) {
    Row r = m.Row("Section", Name); if (r == null) return 1;
    PropName = r.V<string>("Mat");
    return 0;
  }
  public int GetAllFrameProperties(ref int NumberNames, ref string[] MyName, ref eFramePropType[] PropType, ref double[] t3, ref double[] t2, ref double[] tf, ref double[] tw, ref double[] t2b, ref double[] tfb) {
    List<Row> r = m.Tab("Section").Values.ToList();
    double[] d(string f) => r.Select(x => x.V<double>(f)).ToArray();
    m.Names("Section", ref NumberNames, ref MyName);
    PropType = r.Select(x => x.V<eFramePropType>("Type")).ToArray();
    t3 = d("T3"); t2 = d("T2"); tf = d("Tf"); tw = d("Tw"); t2b = d("T2b"); tfb = d("Tfb");
    return 0;
  }
}

public class cPropArea : cPart {
  public int SetShell_1(string Name, int ShellType, bool IncludeDrillingDOF, string MatProp, double MatAng, double Thickness, double Bending)
    => m.Set("AreaProp", Name, "Type", ShellType, "Mat", MatProp, "Th", Thickness, "Bend", Bending);
  public int GetNameList(ref int NumberNames, ref string[] MyName) => m.Names("AreaProp", ref NumberNames, ref MyName);
  /// <summary>
  /// MatAng, IncludeDrillingDOF, Color, Notes and GUID come back as passed in, because SetShell_1
  /// stores neither the angle nor the drilling flag. SAP2000 fills in all of them.
  /// </summary>
  public int GetShell_1(string Name, ref int ShellType, ref bool IncludeDrillingDOF, ref string MatProp, ref double MatAng, ref double Thickness, ref double Bending, ref int Color, ref string Notes, ref string GUID) {
    Row r = m.Row("AreaProp", Name); if (r == null) return 1;
    ShellType = r.V<int>("Type"); MatProp = r.V<string>("Mat"); Thickness = r.V<double>("Th"); Bending = r.V<double>("Bend");
    return 0;
  }
}

public class cPropLink : cPart {
  public int SetLinear(string Name, ref bool[] DOF, ref bool[] Fixed, ref double[] Ke, ref double[] Ce, double dj2, double dj3, bool KeCoupled = false, bool CeCoupled = false, string Notes = "", string GUID = "")
    => m.Set("LinkProp", Name, "DOF", DOF, "Fixed", Fixed, "Ke", Ke, "Ce", Ce, "DJ2", dj2, "DJ3", dj3);
}

public class cPropCable : cPart {
  public int SetProp(string Name, string MatProp, double Area, int Color = -1, string Notes = "", string GUID = "") => m.Set("CableProp", Name, "Mat", MatProp, "Area", Area);
}

public class cPropTendon : cPart {
  public int SetProp(string Name, string MatProp, int ModelingOption, double Area, int Color = -1, string Notes = "", string GUID = "") => m.Set("TendonProp", Name, "Mat", MatProp, "Option", ModelingOption, "Area", Area);
}

public class cConstraint : cPart {
  public int SetLocal(string Name, ref bool[] Value) => m.Set("Constraint", Name, "DOF", Value);
  public int SetDiaphragm(string Name, eConstraintAxis Axis = eConstraintAxis.AutoAxis, string CSys = "Global") => m.Set("Constraint", Name, "Axis", Axis, "CSys", CSys);
}
