/*
 * Drives the open SAP2000 model through the cSapModel API: it runs the chosen load cases, reads
 * result extracts, runs steel or concrete design and sorts members by their summaries, and applies
 * model modifications. Every entry point first goes through Sap. When no handle is held, Sap
 * reconnects and reopens the file recorded in lastRun, so runAnalysis must have run for a later
 * session to find its results. API calls signal failure with a nonzero return; these failures are
 * appended as lines to the caller's log instead of being thrown. Objects are addressed by the name
 * SapNm gives.
 */
using System.Collections.Generic;
using System.Linq;
using CSiAPIv1;
using ZenviNia.Structure.Design;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.SAP;

namespace ZenviNia.Structure {
  public partial class StructureAnalysisModel {
    /// <summary>
    /// Null entries are dropped by runAnalysis, and an empty list runs every case.
    /// </summary>
    public class SolveOptions {
      public List<SAPLoadCase> Cases = new List<SAPLoadCase>();
    }

    /// <summary>
    /// Set from GetModelFilename after each runAnalysis; Sap reopens it only while the file exists.
    /// </summary>
    string lastRun = "";
    /// <summary>
    /// Uses the baked name when bakedName gives a non-empty string, otherwise sapName.
    /// </summary>
    internal string SapNm(StructObj o) => bakedName(o) != "" ? bakedName(o) : sapName(o);

    // The open model; once a session ended (endSession) a new one opens the file last analysed, whose results it keeps.
    cSapModel Sap(ref string log) {
      // A connection is tried only when no handle is held, and the file is opened only if that
      // connection succeeded.
      if (ApiHandle == null && sapConnect(true) && System.IO.File.Exists(lastRun)) ApiHandle.SapModel.File.OpenFile(lastRun);
      cSapModel s = ApiHandle?.SapModel;
      if (s == null) log += "SAP2000 is not open\n";
      return s;
    }

    // Runs the cases of options.Cases (every case when none is given), saving to path first when asked.
    internal void runAnalysis(string path, bool save, SolveOptions options, ref string log) {
      cSapModel s = Sap(ref log);
      if (s == null) return;
      List<SAPLoadCase> cases = options?.Cases.Where(c => c != null).ToList() ?? new List<SAPLoadCase>();
      // The empty name with the last argument true applies the flag to all cases. With a list
      // given, every case is first switched off so that only the listed ones run; with none, all
      // are switched on.
      s.Analyze.SetRunCaseFlag("", cases.Count == 0, true);
      foreach (SAPLoadCase c in cases)
        if (s.Analyze.SetRunCaseFlag(SapNm(c), true) != 0) log += "Case " + SapNm(c) + " is not in the SAP2000 model\n";
      if (save && !string.IsNullOrEmpty(path)) saveSAP(path);
      if (s.Analyze.RunAnalysis() != 0) log += "The analysis did not run\n";
      // Recorded even when the run failed, so a later session reopens this file either way.
      lastRun = s.GetModelFilename();
    }

    /// <summary>
    /// Keeps results index-aligned with extracts. For example, with 3 extracts and 1 list, two
    /// empty lists are appended. Each slot is cleared and stays empty when SAP2000 is not open or
    /// the extract is null. Lists past extracts.Count are left untouched.
    /// </summary>
    internal void readResults(List<ResultsExtract> extracts, List<List<object>> results, ref string log) {
      cSapModel s = Sap(ref log);
      for (int i = 0; i < extracts.Count; i++) {
        if (results.Count <= i) results.Add(new List<object>());
        results[i].Clear();
        if (s != null && extracts[i] != null) results[i].AddRange(extracts[i].Read(s, ref log));
      }
    }

    // Designs with the code and combinations given; true when every member passed.
    internal bool runDesign(SAPDesignCode design, SAPDesignCode.SAPDesignInputs inputs) {
      // Local log, so a "not open" message from Sap is not reported here.
      string log = "";
      cSapModel s = Sap(ref log);
      if (s == null) return false;
      bool c = design.Concrete;
      // Concrete takes only strength combinations; deflection combinations are set for steel
      // alone.
      if (c) s.DesignConcrete.SetCode(design.Name); else s.DesignSteel.SetCode(design.Name);
      foreach (StructObj o in inputs.StrengthCombinations)
        if (c) s.DesignConcrete.SetComboStrength(SapNm(o), true); else s.DesignSteel.SetComboStrength(SapNm(o), true);
      if (!c)
        foreach (StructObj o in inputs.DeflectionCombinations) s.DesignSteel.SetComboDeflection(SapNm(o), true);
      int n = 0, failed = 0, open = 0;
      string[] names = null;
      // A design that does not start gives false before any verification.
      if ((c ? s.DesignConcrete.StartDesign() : s.DesignSteel.StartDesign()) != 0) return false;
      // True needs both a zero return and n == 0 from the verification.
      return (c ? s.DesignConcrete.VerifyPassed(ref n, ref failed, ref open, ref names) : s.DesignSteel.VerifyPassed(ref n, ref failed, ref open, ref names)) == 0 && n == 0;
    }

    // Runs each task's design and sorts its members by their summary: no summary = not checked, an error or a ratio over 1 = failed.
    internal void runDesignTasks(List<StructDesign> tasks, List<string> failed, List<string> notChecked, List<IStructBeam> designed) {
      // Local log; connection messages are discarded here.
      string log = "";
      cSapModel s = Sap(ref log);
      if (s == null) return;
      foreach (StructDesign t in tasks) {
        // The pass/fail result is not used; each member is judged by its own summary below.
        runDesign(t.Code, t.Inputs);
        foreach (IStructBeam b in t.Members) {
          // A member that is not a StructObj is looked up in FrameManager by ID. If that gives
          // null, the ID text itself is used as the SAP2000 name.
          StructObj f = b as StructObj ?? ModelRegistry.FrameManager[b.ID];
          string nm = f == null ? b.ID.ToString() : SapNm(f);
          int n = 0;
          string[] fr = null, combo = null, err = null, warn = null;
          double[] ratio = null, x = null;
          int[] type = null;
          // The concrete beam summary writes every station and combination output into the same x
          // and combo variables, so only n, err and warn are read afterwards. Ratio stays null on
          // that path, so a concrete member fails only on an error string.
          int r = t.Code.Concrete
            ? s.DesignConcrete.GetSummaryResultsBeam(nm, ref n, ref fr, ref x, ref combo, ref x, ref combo, ref x, ref combo, ref x, ref combo, ref x, ref combo, ref x, ref err, ref warn)
            : s.DesignSteel.GetSummaryResults(nm, ref n, ref fr, ref ratio, ref type, ref x, ref combo, ref err, ref warn);
          // A nonzero return or zero rows counts as not checked. For example, steel ratios {0.8,
          // 1.05} count as failed, and a concrete beam with all error strings empty counts as
          // designed.
          if (r != 0 || n == 0) notChecked.Add(nm);
          else if (err.Any(e => !string.IsNullOrEmpty(e)) || ratio != null && ratio.Any(v => v > 1)) failed.Add(nm);
          else designed.Add(b);
        }
      }
    }

    // unlockAndModify unlocks the model (deleting its results, as SAP2000 does) before the modifications; applyModifications keeps them (design changes).
    internal void unlockAndModify(List<ModifyModel> mods, ref string log) {
      cSapModel s = Sap(ref log);
      if (s == null) return;
      s.SetModelIsLocked(false);
      applyModifications(mods, ref log);
    }

    internal void applyModifications(List<ModifyModel> mods, ref string log) {
      cSapModel s = Sap(ref log);
      if (s == null || mods == null) return;
      foreach (ModifyModel m in mods) {
        string msg = "";
        // A null entry or a false Apply logs the type name (or "null"). Messages Apply wrote are
        // logged even when it succeeded, and the loop always goes on to the next modification.
        bool ok = m != null && m.Apply(s, ref msg);
        if (!string.IsNullOrEmpty(msg)) log += msg + "\n";
        if (!ok) log += (m?.GetType().Name ?? "null") + " was not applied\n";
      }
    }
  }
}
