// Stand-in for the SAP2000 API (CSiAPIv1): point, frame, link, cable, tendon, area and solid objects, their loads and attributes, and groups.
using System.Collections.Generic;
using System.Linq;
namespace CSiAPIv1;
using Row = Dictionary<string, string>;

public class cObj : cPart {
  internal string t;
  internal int type;
  public int GetNameList(ref int NumberNames, ref string[] MyName) => m.Names(t, ref NumberNames, ref MyName);
  public int SetGroupAssign(string Name, string GroupName) {
    Row g = m.Row("Group", GroupName);
    if (g == null || m.Row(t, Name) == null) return 1;
    g.Add("I", type, Name);
    return 0;
  }
  internal int Load(string Name, string LoadPat, string f, params object[] v) {
    Row r = m.Row(t, Name);
    if (r == null || m.Row("Pattern", LoadPat) == null) return 1;
    r.Add(f, new object[] { LoadPat }.Concat(v).ToArray());
    return 0;
  }
  internal int Add(string[] pts, ref string Name, string UserName, params object[] fv) {
    if (pts.Any(p => m.Row("Point", p) == null)) return 1;
    Name = m.NewName(t, UserName);
    m.Mk(t, Name, fv).Put("P", pts.Length, pts);
    return 0;
  }
  internal string[] Pts(string Name) => m.Row(t, Name)?.A<string>("P", 0);
  internal int Att(string Name, params object[] fv) => m.Row(t, Name) == null ? 1 : m.Set(t, Name, fv);
  /// <summary>
  /// Replace and ItemType are ignored, so each call appends another gravity load to the one object
  /// named. SAP2000 with Replace true first deletes that object's gravity loads in the pattern, and
  /// it can also assign to a group or to the selection.
  /// </summary>
  public int SetLoadGravity(string Name, string LoadPat, double x, double y, double z, bool Replace = true, string CSys = "Global", eItemType ItemType = eItemType.Objects) => Load(Name, LoadPat, "G", CSys, x, y, z);
  public int GetProperty(string Name, ref string PropName) {
    Row r = m.Row(t, Name); if (r == null) return 1;
    PropName = r.V<string>("Prop");
    return 0;
  }
}

public class cPointObj : cObj {
  public cPointObj() { t = "Point"; type = 1; }
  public int AddCartesian(double x, double y, double z, ref string Name, string UserName = "") {
    Name = m.NewName(t, UserName);
    return m.Set(t, Name, "X", x, "Y", y, "Z", z);
  }
  public int GetCoordCartesian(string Name, ref double x, ref double y, ref double z) {
    Row r = m.Row(t, Name); if (r == null) return 1;
    x = r.V<double>("X"); y = r.V<double>("Y"); z = r.V<double>("Z");
    return 0;
  }
  public int SetRestraint(string Name, ref bool[] Value) => m.Row(t, Name) == null ? 1 : m.Set(t, Name, "R", string.Concat(Value.Select(b => b ? 1 : 0)));
  public int GetRestraint(string Name, ref bool[] Value) {
    Row r = m.Row(t, Name); if (r == null) return 1;
    Value = (r.V<string>("R") ?? "000000").Select(c => c == '1').ToArray();
    return 0;
  }
  public int SetLoadForce(string Name, string LoadPat, ref double[] Value) => Load(Name, LoadPat, "F", new object[] { 0, "Global" }.Concat(Value.Cast<object>()).ToArray());
  public int GetLoadForce(string Name, ref int NumberItems, ref string[] PointName, ref string[] LoadPat, ref int[] LCStep, ref string[] CSys, ref double[] F1, ref double[] F2, ref double[] F3, ref double[] M1, ref double[] M2, ref double[] M3, eItemType ItemType = eItemType.Objects) {
    List<string[]> l = m.Loads(t, type, Name, ItemType, "F");
    if (l == null) return 1;
    NumberItems = l.Count; PointName = l.C<string>(0); LoadPat = l.C<string>(1); LCStep = l.C<int>(2); CSys = l.C<string>(3);
    F1 = l.C<double>(4); F2 = l.C<double>(5); F3 = l.C<double>(6); M1 = l.C<double>(7); M2 = l.C<double>(8); M3 = l.C<double>(9);
    return 0;
  }
  public int SetLoadDispl(string Name, string LoadPat, ref double[] Value, bool Replace = false, string CSys = "Global", eItemType ItemType = eItemType.Objects) => Load(Name, LoadPat, "Dsp", CSys, Value);
  /// <summary>
  /// ItemType and Replace are ignored, and the new springs always overwrite earlier ones on the
  /// point. SAP2000 deletes existing springs only when Replace is true, and otherwise adds to them.
  /// </summary>
  public int SetSpring(string Name, ref double[] k, eItemType ItemType = eItemType.Objects, bool IsLocalCSys = false, bool Replace = false) => Att(Name, "K", k, "KLocal", IsLocalCSys);
  public int SetLocalAxes(string Name, double a, double b, double c, eItemType ItemType = eItemType.Objects) => Att(Name, "Ang", new[] { a, b, c });
  public int SetConstraint(string Name, string ConstraintName, eItemType ItemType = eItemType.Objects, bool Replace = true) {
    Row r = m.Row(t, Name);
    if (r == null || m.Row("Constraint", ConstraintName) == null) return 1;
    if (Replace) r.Put("C", 0);
    r.Add("C", (object)ConstraintName);
    return 0;
  }
}

public class cFrameObj : cObj {
  public cFrameObj() { t = "Frame"; type = 2; }
  public int AddByPoint(string Point1, string Point2, ref string Name, string PropName = "Default", string UserName = "") => Add(new[] { Point1, Point2 }, ref Name, UserName, "Sec", PropName);
  public int GetPoints(string Name, ref string Point1, ref string Point2) {
    string[] p = Pts(Name);
    if (p == null) return 1;
    Point1 = p[0]; Point2 = p[1];
    return 0;
  }
  public int GetSection(string Name, ref string PropName, ref string SAuto) {
    Row r = m.Row(t, Name); if (r == null) return 1;
    PropName = r.V<string>("Sec"); SAuto = "";
    return 0;
  }
  double Len(string Name) {
    Row[] p = (Pts(Name) ?? new string[2]).Select(n => m.Row("Point", n) ?? new Row()).ToArray();
    return System.Math.Sqrt(new[] { "X", "Y", "Z" }.Sum(c => System.Math.Pow(p[1].V<double>(c) - p[0].V<double>(c), 2)));
  }
  public int SetLoadDistributed(string Name, string LoadPat, int MyType, int Dir, double Dist1, double Dist2, double Val1, double Val2, string CSys = "Global", bool RelDist = true) {
    double l = Len(Name), f = RelDist ? 1 : 1 / l, g = RelDist ? l : 1;
    return Load(Name, LoadPat, "D", MyType, CSys, Dir, Dist1 * f, Dist2 * f, Dist1 * g, Dist2 * g, Val1, Val2);
  }
  public int GetLoadDistributed(string Name, ref int NumberItems, ref string[] FrameName, ref string[] LoadPat, ref int[] MyType, ref string[] CSys, ref int[] Dir, ref double[] RD1, ref double[] RD2, ref double[] Dist1, ref double[] Dist2, ref double[] Val1, ref double[] Val2, eItemType ItemType = eItemType.Objects) {
    List<string[]> l = m.Loads(t, type, Name, ItemType, "D");
    if (l == null) return 1;
    NumberItems = l.Count; FrameName = l.C<string>(0); LoadPat = l.C<string>(1); MyType = l.C<int>(2); CSys = l.C<string>(3); Dir = l.C<int>(4);
    RD1 = l.C<double>(5); RD2 = l.C<double>(6); Dist1 = l.C<double>(7); Dist2 = l.C<double>(8); Val1 = l.C<double>(9); Val2 = l.C<double>(10);
    return 0;
  }
  public int SetLoadPoint(string Name, string LoadPat, int MyType, int Dir, double Dist, double Val, string CSys = "Global", bool RelDist = true) {
    double l = Len(Name);
    return Load(Name, LoadPat, "Q", MyType, CSys, Dir, RelDist ? Dist : Dist / l, RelDist ? Dist * l : Dist, Val);
  }
  public int GetLoadPoint(string Name, ref int NumberItems, ref string[] FrameName, ref string[] LoadPat, ref int[] MyType, ref string[] CSys, ref int[] Dir, ref double[] RelDist, ref double[] Dist, ref double[] Val, eItemType ItemType = eItemType.Objects) {
    List<string[]> l = m.Loads(t, type, Name, ItemType, "Q");
    if (l == null) return 1;
    NumberItems = l.Count; FrameName = l.C<string>(0); LoadPat = l.C<string>(1); MyType = l.C<int>(2); CSys = l.C<string>(3); Dir = l.C<int>(4);
    RelDist = l.C<double>(5); Dist = l.C<double>(6); Val = l.C<double>(7);
    return 0;
  }
  public int SetLoadTemperature(string Name, string LoadPat, int MyType, double Val, string PatternName = "") => Load(Name, LoadPat, "T", MyType, Val, PatternName);
  public int GetLoadTemperature(string Name, ref int NumberItems, ref string[] FrameName, ref string[] LoadPat, ref int[] MyType, ref double[] Val, ref string[] PatternName, eItemType ItemType = eItemType.Objects) {
    List<string[]> l = m.Loads(t, type, Name, ItemType, "T");
    if (l == null) return 1;
    NumberItems = l.Count; FrameName = l.C<string>(0); LoadPat = l.C<string>(1); MyType = l.C<int>(2); Val = l.C<double>(3); PatternName = l.C<string>(4);
    return 0;
  }
  public int SetLocalAxes(string Name, double Ang, eItemType ItemType = eItemType.Objects) => Att(Name, "Ang", Ang);
  /// <summary>
  /// Mirror2, StiffTransform and ItemType are ignored, whereas SAP2000 applies them to the
  /// insertion point.
  /// </summary>
  public int SetInsertionPoint(string Name, int CardinalPoint, bool Mirror2, bool StiffTransform, ref double[] Offset1, ref double[] Offset2, string CSys = "Local", eItemType ItemType = eItemType.Objects)
    => Att(Name, "CP", CardinalPoint, "OffI", Offset1, "OffJ", Offset2, "OffCSys", CSys);
}

public class cLinkObj : cObj {
  public cLinkObj() { t = "Link"; type = 7; }
  /// <summary>
  /// IsSingleJoint is ignored, so Point2 must exist and a two-joint link is always made. SAP2000
  /// makes a one-joint link at Point1 and ignores Point2 when it is true.
  /// </summary>
  public int AddByPoint(string Point1, string Point2, ref string Name, bool IsSingleJoint = false, string PropName = "Default", string UserName = "") => Add(new[] { Point1, Point2 }, ref Name, UserName, "Prop", PropName);
}

public class cLineObj : cObj {
  public int AddByPoint(string Point1, string Point2, ref string Name, string PropName = "Default", string UserName = "") => Add(new[] { Point1, Point2 }, ref Name, UserName, "Prop", PropName);
}

public class cCableObj : cLineObj {
  public cCableObj() { t = "Cable"; type = 3; }
  public int SetCableData(string Name, int CableType, int NumSegs, double Weight, double ProjectedLoad, double Value, bool UseDeformedGeom = false, bool ModelUsingFrames = false)
    => Att(Name, "Type", CableType, "Segs", NumSegs, "Weight", Weight, "ProjLoad", ProjectedLoad, "Value", Value, "Deformed", UseDeformedGeom, "AsFrames", ModelUsingFrames);
}

public class cTendonObj : cLineObj {
  public cTendonObj() { t = "Tendon"; type = 4; }
  public int SetDiscretization(string Name, double Value, eItemType ItemType = eItemType.Objects) => Att(Name, "Disc", Value);
  public int SetLoadedGroup(string Name, string GroupName, eItemType ItemType = eItemType.Objects) => Att(Name, "LoadedGroup", GroupName);
}

public class cAreaObj : cObj {
  public cAreaObj() { t = "Area"; type = 5; }
  public int AddByPoint(int NumberPoints, ref string[] Point, ref string Name, string PropName = "Default", string UserName = "") => Add(Point.Take(NumberPoints).ToArray(), ref Name, UserName, "Prop", PropName);
  public int GetPoints(string Name, ref int NumberPoints, ref string[] Point) {
    string[] p = Pts(Name);
    if (p == null) return 1;
    NumberPoints = p.Length; Point = p;
    return 0;
  }
  /// <summary>
  /// Replace and ItemType are ignored here and in the area load setters below, so repeated calls
  /// append loads where SAP2000 with Replace true would replace them.
  /// </summary>
  public int SetLoadUniform(string Name, string LoadPat, double Value, int Dir, bool Replace = true, string CSys = "Global") => Load(Name, LoadPat, "U", CSys, Dir, Value);
  public int GetLoadUniform(string Name, ref int NumberItems, ref string[] AreaName, ref string[] LoadPat, ref string[] CSys, ref int[] Dir, ref double[] Value, eItemType ItemType = eItemType.Objects) {
    List<string[]> l = m.Loads(t, type, Name, ItemType, "U");
    if (l == null) return 1;
    NumberItems = l.Count; AreaName = l.C<string>(0); LoadPat = l.C<string>(1); CSys = l.C<string>(2); Dir = l.C<int>(3); Value = l.C<double>(4);
    return 0;
  }
  public int SetLoadSurfacePressure(string Name, string LoadPat, int Face, double Value, string PatternName = "", bool Replace = true, eItemType ItemType = eItemType.Objects) => Load(Name, LoadPat, "S", Face, Value, PatternName);
  public int SetLoadWindPressure(string Name, string LoadPat, int MyType, double Cp, eItemType ItemType = eItemType.Objects) => Load(Name, LoadPat, "W", MyType, Cp);
  public int SetLoadUniformToFrame(string Name, string LoadPat, double Value, int Dir, int DistType, bool Replace = true, string CSys = "Global", eItemType ItemType = eItemType.Objects) => Load(Name, LoadPat, "UF", CSys, Dir, Value, DistType);
}

public class cSolidObj : cObj {
  public cSolidObj() { t = "Solid"; type = 6; }
  public int AddByPoint(ref string[] Point, ref string Name, string PropName = "Default", string UserName = "") => Add(Point, ref Name, UserName, "Prop", PropName);
  public int GetPoints(string Name, ref string[] Point) {
    Point = Pts(Name) ?? Point;
    return m.Row(t, Name) == null ? 1 : 0;
  }
}

public class cGroup : cPart {
  public int SetGroup(string Name) => m.Set("Group", Name);
  public int GetNameList(ref int NumberNames, ref string[] MyName) => m.Names("Group", ref NumberNames, ref MyName);
  public int GetAssignments(string Name, ref int NumberItems, ref int[] ObjectType, ref string[] ObjectName) {
    Row g = m.Row("Group", Name); if (g == null) return 1;
    ObjectType = g.A<int>("I", 0); ObjectName = g.A<string>("I", 1); NumberItems = ObjectType.Length;
    return 0;
  }
}
