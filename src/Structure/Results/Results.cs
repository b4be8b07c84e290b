/*
 * Pulls analysis and design results from SAP2000 through the CSI API into lists of ResultRow. Each
 * subclass fixes an API kind, a space-separated list of column names, an optional map from names
 * to output arrays, and optional flags choosing which names to keep. The base constructor resolves
 * the case or combination; Read selects it for output, calls Get once per object, filters the
 * returned rows to that case and object, and copies the chosen columns into rows built by Make.
 */
using System;
using System.Collections.Generic;
using CSiAPIv1;
using Rhino.Geometry;

namespace ZenviNia.Structure.Results {
  public enum Results1DOption { Stations, Ends }
  public enum Results2DOption { Joints, Centre }

  // One row of a result: the object, the case or combination, the station along a member and the values named in Names.
  public class ResultRow {
    public string Object, Case, Text = "";
    public double Station;
    public string[] Names;
    public double[] Values;
    public override string ToString() => Object + " " + Case + " " + string.Join(" ", Values);
  }

  public class ResultSet2dElementsPrincipalStress : ResultRow {
    public List<Point3d> mLocations = new List<Point3d>();
  }

  // Every kind asks one SAP2000 call (api) for each object and keeps the columns (cols, named names) its flags ask for.
  public class ResultsExtract {
    /// <summary>
    /// Id of the case or combination; 0 when the case came by a name that is empty or not found.
    /// </summary>
    public int CaseID;
    internal string mCase;
    internal bool mCombo;
    internal List<int> mIds;
    internal StructureAnalysisModel mModel;
    internal object mOpt;
    /// <summary>
    /// Picks both the API call in Get and the manager Obj looks ids up in: 0 to 3 joints, 4 base
    /// reactions, 5 frame forces, 6 to 8 shell forces, stresses and strains, 9 section cuts, 10
    /// steel design, 11 concrete beam design, and above that concrete column design.
    /// </summary>
    readonly int api;
    readonly string[] names;
    /// <summary>
    /// For each kept name, the index into the output arrays that Get fills.
    /// </summary>
    readonly int[] cols;

    internal ResultsExtract(List<int> ids, int rc, string cs, bool combo, StructureAnalysisModel m, object opt, int api, string nm, int[] cs2, params bool[] on) {
      mIds = ids ?? new List<int>(); mCombo = combo; mModel = m; mOpt = opt; this.api = api; CaseID = rc;
      StructRegistry r = m.ModelRegistry;
      StructObj c0 = combo ? r.LoadCaseCombinationManager[rc] : r.LoadCaseManager[rc];
      // With no name given, the name comes from the case or combination with id rc, or stays null
      // when that id is unknown, which Read then reports. With a name given, it is used as is and
      // CaseID is looked up from it.
      if (cs == null) mCase = c0 == null ? null : m.SapNm(c0);
      else { mCase = cs; CaseID = cs == "" ? 0 : (combo ? (StructObj)r.LoadCaseCombinationManager.getByName(cs) : r.LoadCaseManager.getByName(cs))?.cGUID ?? 0; }
      // Names and columns are chosen together: flags, when given, need one entry per name, and so
      // does a column map.
      var n = new List<string>(); var c = new List<int>(); string[] all = nm.Split(' ');
      for (int i = 0; i < all.Length; i++)
        if (on.Length == 0 || on[i]) { n.Add(all[i]); c.Add(cs2?[i] ?? i); }
      names = n.ToArray(); cols = c.ToArray();
    }

    StructObj Obj(int id) {
      StructRegistry r = mModel.ModelRegistry;
      // Ids name joints for kinds below 4, frames for 5 and the design kinds, section cuts for 9,
      // and plates for 6 to 8; base reactions never look an object up.
      return api < 4 ? r.NodeManager[id] : api == 5 || api > 9 ? r.FrameManager[id] : api == 9 ? r.SectionCutManager[id] : r.PlateManager[id];
    }

    /// <summary>
    /// Row factory that subclasses override to return a richer row type.
    /// </summary>
    internal virtual ResultRow Make(StructObj o) => new ResultRow();

    /// <summary>
    /// Fills x by reference, each x[k] slot receiving one API output array, so the numbers in cols
    /// are positions in these argument lists. Outputs that are not kept go to throwaway locals.
    /// Returns the API's status, where 0 means success.
    /// </summary>
    int Get(cSapModel s, string nm, ref int n, ref string[] o, ref string[] lc, ref double[] sta, double[][] x, ref string[] tx) {
      cAnalysisResults r = s.Results; eItemTypeElm t = eItemTypeElm.ObjectElm;
      string[] e = null, st = null, pe = null, w = null; double[] sn = null; int[] it = null; double g = 0;
      switch (api) {
        case 0: return r.JointDispl(nm, t, ref n, ref o, ref e, ref lc, ref st, ref sn, ref x[0], ref x[1], ref x[2], ref x[3], ref x[4], ref x[5]);
        case 1: return r.JointVel(nm, t, ref n, ref o, ref e, ref lc, ref st, ref sn, ref x[0], ref x[1], ref x[2], ref x[3], ref x[4], ref x[5]);
        case 2: return r.JointAcc(nm, t, ref n, ref o, ref e, ref lc, ref st, ref sn, ref x[0], ref x[1], ref x[2], ref x[3], ref x[4], ref x[5]);
        case 3: return r.JointReact(nm, t, ref n, ref o, ref e, ref lc, ref st, ref sn, ref x[0], ref x[1], ref x[2], ref x[3], ref x[4], ref x[5]);
        // Base reactions take no name, and the three reaction-centre coordinates all go into the
        // same discarded g.
        case 4: return r.BaseReact(ref n, ref lc, ref st, ref sn, ref x[0], ref x[1], ref x[2], ref x[3], ref x[4], ref x[5], ref g, ref g, ref g);
        // Frame forces also return the stations along the object in sta; x[6] takes the element
        // stations.
        case 5: return r.FrameForce(nm, t, ref n, ref o, ref sta, ref e, ref x[6], ref lc, ref st, ref sn, ref x[0], ref x[1], ref x[2], ref x[3], ref x[4], ref x[5]);
        case 6:
          return r.AreaForceShell(nm, t, ref n, ref o, ref e, ref pe, ref lc, ref st, ref sn, ref x[0], ref x[1], ref x[2], ref x[3], ref x[4], ref x[5], ref x[6],
            ref x[7], ref x[8], ref x[9], ref x[10], ref x[11], ref x[12], ref x[13], ref x[14], ref x[15], ref x[16]);
        case 7:
          return r.AreaStressShell(nm, t, ref n, ref o, ref e, ref pe, ref lc, ref st, ref sn, ref x[0], ref x[1], ref x[2], ref x[3], ref x[4], ref x[5], ref x[6],
            ref x[7], ref x[8], ref x[9], ref x[10], ref x[11], ref x[12], ref x[13], ref x[14], ref x[15], ref x[16], ref x[17]);
        case 8:
          return r.AreaStrainShell(nm, t, ref n, ref o, ref e, ref pe, ref lc, ref st, ref sn, ref x[0], ref x[1], ref x[2], ref x[3], ref x[4], ref x[5], ref x[6],
            ref x[7], ref x[8], ref x[9], ref x[10], ref x[11], ref x[12], ref x[13], ref x[14], ref x[15], ref x[16], ref x[17]);
        case 9: return r.SectionCutAnalysis(ref n, ref o, ref lc, ref st, ref sn, ref x[0], ref x[1], ref x[2], ref x[3], ref x[4], ref x[5]);
        // Design summaries fill the row text through tx and stations through sta; only the x slots
        // become columns.
        case 10: return s.DesignSteel.GetSummaryResults(nm, ref n, ref o, ref x[0], ref it, ref sta, ref lc, ref tx, ref w);
        case 11:
          return s.DesignConcrete.GetSummaryResultsBeam(nm, ref n, ref o, ref sta, ref lc, ref x[0], ref e, ref x[1], ref st, ref x[2], ref pe, ref x[3], ref w, ref x[4], ref tx, ref w);
        default:
          return s.DesignConcrete.GetSummaryResultsColumn(nm, ref n, ref o, ref it, ref sta, ref lc, ref x[0], ref x[1], ref e, ref x[2], ref st, ref x[3], ref tx, ref w);
      }
    }

    /// <summary>
    /// Returns the rows as objects and appends a line to log, naming the subclass, for each case,
    /// object or read that fails.
    /// </summary>
    internal virtual List<object> Read(cSapModel s, ref string log) {
      var rows = new List<object>();
      string kind = GetType().Name + ": ";
      if (api < 10) {
        cAnalysisResultsSetup u = s.Results.Setup;
        // Output selection is held by the model, so everything is deselected before this one case
        // or combination is selected.
        u.DeselectAllCasesAndCombosForOutput();
        // A null case name or a nonzero selection status ends the read with no rows.
        if (mCase == null || (mCombo ? u.SetComboSelectedForOutput(mCase) : u.SetCaseSelectedForOutput(mCase)) != 0) {
          log += kind + "no result case " + (mCase ?? CaseID.ToString()) + "\n";
          return rows;
        }
      }
      // Base reactions run once with a dummy id, a null object and an empty name.
      foreach (int id in api == 4 ? new List<int> { 0 } : mIds) {
        StructObj ob = api == 4 ? null : Obj(id);
        if (api != 4 && ob == null) { log += kind + "no object " + id + "\n"; continue; }
        string nm = ob == null ? "" : mModel.SapNm(ob);
        // Eighteen slots cover the widest calls, the shell stress and strain reads that fill x[0]
        // to x[17].
        int n = 0; string[] o = null, lc = null, tx = null; double[] sta = null; var x = new double[18][];
        // A failed call skips this object but the rest are still read.
        if (Get(s, nm, ref n, ref o, ref lc, ref sta, x, ref tx) != 0) { log += kind + "could not read " + nm + " " + mCase + "\n"; continue; }
        for (int i = 0; i < n; i++) {
          // Keeps a row only if its case is the selected one (for analysis kinds) and its object
          // is the name sent (when one was sent); each && pair binds before the ||.
          if (api < 10 && lc[i] != mCase || nm != "" && o?[i] != nm) continue;
          ResultRow row = Make(ob);
          // Arrays the call did not fill give defaults: the sent name, station 0 and empty text.
          // Names is one array shared by every row.
          row.Object = o?[i] ?? nm; row.Case = lc?[i]; row.Station = sta?[i] ?? 0; row.Text = tx?[i] ?? ""; row.Names = names;
          // Takes, for each kept column, the i-th value of its output array.
          row.Values = Array.ConvertAll(cols, c => x[c][i]);
          rows.Add(row);
        }
      }
      return rows;
    }
  }

  public class ResultsExtractNodeDisplacement : ResultsExtract {
    /// <summary>
    /// All six joint displacement components, with columns in call order.
    /// </summary>
    public ResultsExtractNodeDisplacement(List<int> ids, int rc, bool combo, StructureAnalysisModel m) : base(ids, rc, null, combo, m, null, 0, "U1 U2 U3 R1 R2 R3", null) { }
  }
  public class ResultsExtractNodeVelocity : ResultsExtract {
    public ResultsExtractNodeVelocity(List<int> ids, int rc, bool combo, StructureAnalysisModel m) : base(ids, rc, null, combo, m, null, 1, "U1 U2 U3 R1 R2 R3", null) { }
  }
  public class ResultsExtractNodeAcceleration : ResultsExtract {
    public ResultsExtractNodeAcceleration(List<int> ids, int rc, bool combo, StructureAnalysisModel m) : base(ids, rc, null, combo, m, null, 2, "U1 U2 U3 R1 R2 R3", null) { }
  }
  public class ResultsExtractNodeReactionF : ResultsExtract {
    /// <summary>
    /// The case comes by name, a null name counting as empty; only the three forces in x[0] to x[2]
    /// are kept.
    /// </summary>
    public ResultsExtractNodeReactionF(List<int> ids, string rc, bool combo, StructureAnalysisModel m) : base(ids, 0, rc ?? "", combo, m, null, 3, "F1 F2 F3", new[] { 0, 1, 2 }) { }
  }
  public class ResultsExtractNodeReactionM : ResultsExtract {
    /// <summary>
    /// Same call as the force reactions, keeping the moments in x[3] to x[5].
    /// </summary>
    public ResultsExtractNodeReactionM(List<int> ids, int rc, bool combo, StructureAnalysisModel m) : base(ids, rc, null, combo, m, null, 3, "M1 M2 M3", new[] { 3, 4, 5 }) { }
  }
  public class ResultsExtractBaseReaction : ResultsExtract {
    /// <summary>
    /// No ids: one read covers the whole model.
    /// </summary>
    public ResultsExtractBaseReaction(string rc, bool combo, StructureAnalysisModel m) : base(null, 0, rc ?? "", combo, m, null, 4, "Fx Fy Fz Mx My Mz", null) { }
  }
  public class ResultsExtract1dForce : ResultsExtract {
    /// <summary>
    /// Each flag keeps one of the six frame force columns, in the order the names are listed.
    /// </summary>
    public ResultsExtract1dForce(List<int> ids, int rc, bool fx, bool fy, bool fz, bool mxx, bool myy, bool mzz, Results1DOption opt, bool combo, StructureAnalysisModel m)
      : base(ids, rc, null, combo, m, opt, 5, "P V2 V3 T M2 M3", null, fx, fy, fz, mxx, myy, mzz) { }
  }
  public class ResultsExtract1dForces : ResultsExtract {
    public ResultsExtract1dForces(List<int> ids, int rc, Results1DOption opt, bool combo, StructureAnalysisModel m) : base(ids, rc, null, combo, m, opt, 5, "P V2 V3 T M2 M3", null) { }
  }
  public class ResultsExtract2dProjectForces : ResultsExtract {
    /// <summary>
    /// The map places F11, F22 and F12 at 0 to 2, M11, M22 and M12 at 7 to 9, and V13 and V23 at 13
    /// and 14 of the shell force call.
    /// </summary>
    public ResultsExtract2dProjectForces(List<int> ids, int rc, bool f11, bool f22, bool f12, bool m11, bool m22, bool m12, bool v13, bool v23, Results2DOption opt, bool combo, StructureAnalysisModel m)
      : base(ids, rc, null, combo, m, opt, 6, "F11 F22 F12 M11 M22 M12 V13 V23", new[] { 0, 1, 2, 7, 8, 9, 13, 14 }, f11, f22, f12, m11, m22, m12, v13, v23) { }
  }
  public class ResultsExtract2dDerivedForces : ResultsExtract {
    /// <summary>
    /// Derived shell forces come from positions 3, 4, 6, 10, 11 and 15 of the same call.
    /// </summary>
    public ResultsExtract2dDerivedForces(List<int> ids, int rc, bool fmax, bool fmin, bool fvm, bool mmax, bool mmin, bool vmax, Results2DOption opt, bool combo, StructureAnalysisModel m)
      : base(ids, rc, null, combo, m, opt, 6, "FMax FMin FVM MMax MMin VMax", new[] { 3, 4, 6, 10, 11, 15 }, fmax, fmin, fvm, mmax, mmin, vmax) { }
  }
  public class ResultsExtract2dPrincipalStress : ResultsExtract {
    /// <summary>
    /// Keeps all six principal stress columns, top and bottom, and builds rows that carry the
    /// plate's node positions.
    /// </summary>
    public ResultsExtract2dPrincipalStress(List<int> ids, int rc, Results2DOption opt, bool combo, StructureAnalysisModel m)
      : base(ids, rc, null, combo, m, opt, 7, "SMaxTop SMinTop SAngleTop SMaxBot SMinBot SAngleBot", new[] { 3, 4, 5, 10, 11, 12 }) { }
    /// <summary>
    /// Adds the points of nodes found in the registry and skips missing ones; an object that is not
    /// a StructElem gives an empty list.
    /// </summary>
    internal override ResultRow Make(StructObj o) {
      var set = new ResultSet2dElementsPrincipalStress();
      foreach (int n in (o as Elements.StructElem)?.NodeIDs ?? new int[0])
        if (mModel.ModelRegistry.NodeManager[n] != null) set.mLocations.Add(mModel.ModelRegistry.NodeManager[n].Point);
      return set;
    }
  }
  public class ResultsExtract2dProjectStress : ResultsExtract {
    /// <summary>
    /// Each flag is passed twice so it keeps both its top and bottom columns; s11 alone keeps
    /// S11Top from x[0] and S11Bot from x[7].
    /// </summary>
    public ResultsExtract2dProjectStress(List<int> ids, int rc, bool s11, bool s22, bool s12, bool s13, bool s23, Results2DOption opt, bool combo, StructureAnalysisModel m)
      : base(ids, rc, null, combo, m, opt, 7, "S11Top S11Bot S22Top S22Bot S12Top S12Bot S13Avg S23Avg", new[] { 0, 7, 1, 8, 2, 9, 14, 15 }, s11, s11, s22, s22, s12, s12, s13, s23) { }
  }
  public class ResultsExtract2dDerivedStress : ResultsExtract {
    /// <summary>
    /// Same pairing: max, min and vm each keep a top and a bottom column, and shear keeps the
    /// single averaged column at x[16].
    /// </summary>
    public ResultsExtract2dDerivedStress(List<int> ids, int rc, bool max, bool min, bool vm, bool shear, Results2DOption opt, bool combo, StructureAnalysisModel m)
      : base(ids, rc, null, combo, m, opt, 7, "SMaxTop SMaxBot SMinTop SMinBot SVMTop SVMBot SMaxAvg", new[] { 3, 10, 4, 11, 6, 13, 16 }, max, max, min, min, vm, vm, shear) { }
  }
  public class ResultsExtract2dProjectStrain : ResultsExtract {
    /// <summary>
    /// Strains use the project stress layout on the strain call, each flag covering a top and
    /// bottom pair.
    /// </summary>
    public ResultsExtract2dProjectStrain(List<int> ids, int rc, bool e11, bool e22, bool g12, bool g13, bool g23, Results2DOption opt, bool combo, StructureAnalysisModel m)
      : base(ids, rc, null, combo, m, opt, 8, "E11Top E11Bot E22Top E22Bot G12Top G12Bot G13Avg G23Avg", new[] { 0, 7, 1, 8, 2, 9, 14, 15 }, e11, e11, e22, e22, g12, g12, g13, g23) { }
  }
  public class ResultsExtract2dDerivedStrain : ResultsExtract {
    /// <summary>
    /// Derived strains use the derived stress layout on the strain call.
    /// </summary>
    public ResultsExtract2dDerivedStrain(List<int> ids, int rc, bool max, bool min, bool vm, bool shear, Results2DOption opt, bool combo, StructureAnalysisModel m)
      : base(ids, rc, null, combo, m, opt, 8, "EMaxTop EMaxBot EMinTop EMinBot EVMTop EVMBot GMaxAvg", new[] { 3, 10, 4, 11, 6, 13, 16 }, max, max, min, min, vm, vm, shear) { }
  }
}
