/*
 * Defines result extractors for SAP2000. Four of them pass fixed arguments, each with its own
 * column list, to the shared ResultsExtract base. The database-table extractor overrides Read to
 * pull a whole display table for chosen cases and combinations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSiAPIv1;
using ZenviNia.Structure.Results;

namespace ZenviNia.Structure.SAP {
  public class SAPResultsExtractSectionCut : ResultsExtract {
    public SAPResultsExtractSectionCut(List<int> ids, int rc, bool combo, StructureAnalysisModel m) : base(ids, rc, null, combo, m, null, 9, "F1 F2 F3 M1 M2 M3", null) { }
  }
  public class SAPResultsExtractSteelUtilisationSummarySet : ResultsExtract {
    public SAPResultsExtractSteelUtilisationSummarySet(List<int> ids, StructureAnalysisModel m) : base(ids, 0, "", false, m, null, 10, "Ratio", null) { }
  }
  public class SAPResultsExtractConcBeamUtilisationSummarySet : ResultsExtract {
    public SAPResultsExtractConcBeamUtilisationSummarySet(List<int> ids, StructureAnalysisModel m) : base(ids, 0, "", false, m, null, 11, "TopArea BotArea VMajorArea TLArea TTArea", null) { }
  }
  public class SAPResultsExtractConcColumnUtilisationSummarySet : ResultsExtract {
    public SAPResultsExtractConcColumnUtilisationSummarySet(List<int> ids, StructureAnalysisModel m) : base(ids, 0, "", false, m, null, 12, "PMMArea PMMRatio AVMajor AVMinor", null) { }
  }

  // Rows of a SAP2000 display table (a string[] each), the field names first.
  public class SAPResultsExtractDatabaseTable : ResultsExtract {
    internal string mKey;
    internal List<string> mCases;
    internal List<bool> mCombos;
    public SAPResultsExtractDatabaseTable(string key, List<string> cases, List<bool> combos, StructureAnalysisModel m)
      : base(null, 0, cases?.FirstOrDefault() ?? "", combos?.FirstOrDefault() ?? false, m, null, 4, "", null) {
      mKey = key; mCases = cases ?? new List<string>(); mCombos = combos ?? new List<bool>();
    }
    internal override List<object> Read(cSapModel s, ref string log) {
      var rows = new List<object>();
      // Names whose flag is false or missing count as load cases and the rest as combinations:
      // cases [DEAD, ULS] with flags [false, true] give cs [DEAD] and co [ULS].
      string[] cs = mCases.Where((c, i) => i >= mCombos.Count || !mCombos[i]).ToArray(), co = mCases.Except(cs).ToArray(), keys = null, fields = null, data = null;
      int v = 0, n = 0;
      // The selection is set before the table is fetched so the returned rows cover only these
      // cases and combinations.
      s.DatabaseTables.SetLoadCasesSelectedForDisplay(ref cs);
      s.DatabaseTables.SetLoadCombinationsSelectedForDisplay(ref co);
      // A nonzero return from the API is logged and yields an empty list, not even the field
      // names.
      if (s.DatabaseTables.GetTableForDisplayArray(mKey, ref keys, "", ref v, ref fields, ref n, ref data) != 0) {
        log += GetType().Name + ": could not read table " + mKey + "\n";
        return rows;
      }
      rows.Add(fields);
      // data is flat, row after row: with 3 fields and n = 2, row 1 is data[3..5]; the first item
      // returned is always the field-name array.
      for (int i = 0; i < n; i++) rows.Add(data.Skip(i * fields.Length).Take(fields.Length).ToArray());
      return rows;
    }
  }
}
