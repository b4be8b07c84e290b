/*
 * Named selections of model objects, defined by text. expandIDs turns a definition into ids,
 * following ranges and references to other lists by name. objects then resolves those ids against
 * the managers that match the list's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZenviNia.Structure.SAP;

namespace ZenviNia.Structure.StructLists
{
    public interface IStructList
    {
        string Def { get; }
        string Name { get; }
    }

    public class SAPListOptions { }

    // The definition is text: ids, ranges "a to b" and names of other lists (quoted when they hold spaces).
    public class StructList : StructObj, IStructList
    {
        public StructListType Type;
        /// <summary>
        /// updateDef writes the id list here; the text constructors leave ids null, so updateDef
        /// then sets Def to empty.
        /// </summary>
        public string Def { get; set; } = "";
        public SAPListOptions Options;
        readonly List<int> ids;

        public StructList(int id, string name, StructListType type, List<int> ids) : base(id, name) { Type = type; this.ids = ids; }
        public StructList(int id, string name, StructListType type, string def) : base(id, name) { Type = type; Def = def ?? ""; }
        public StructList(int id, string name, StructListType type, string def, StructureAnalysisModel model) : this(id, name, type, def) { Model = model; }

        public void updateDef() { Def = ids == null ? "" : string.Join(" ", ids); }

        public List<int> expandIDs(StructMgr<StructList> lists)
        {
            List<int> r = new List<int>();
            expand(lists, r, new HashSet<StructList>());
            // Distinct keeps first-seen order and drops ids reached twice through ranges or nested
            // lists.
            return r.Distinct().ToList();
        }

        void expand(StructMgr<StructList> lists, List<int> r, HashSet<StructList> seen)
        {
            // The seen set lets each list expand at most once, so lists that name each other do
            // not recurse forever.
            if (!seen.Add(this)) return;
            if (this is SAPGroup g) r.AddRange(g.Children.Select(o => o.cGUID));
            // Tokens are quoted strings or runs with no spaces or commas: 1, 5 to 3 "Main beams"
            // gives 1, 5, to, 3 and Main beams.
            List<string> t = Regex.Matches(Def, "\"[^\"]*\"|[^\\s,]+").Cast<Match>().Select(m => m.Value.Trim('"')).ToList();
            for (int i = 0; i < t.Count; i++)
            {
                if (int.TryParse(t[i], out int a))
                {
                    // Ranges are inclusive either way round, so 5 to 3 adds 3, 4 and 5; any other
                    // token is looked up as a list name and ignored if none matches.
                    if (i + 2 < t.Count && t[i + 1].Equals("to", StringComparison.OrdinalIgnoreCase) && int.TryParse(t[i + 2], out int b))
                    {
                        for (int k = Math.Min(a, b); k <= Math.Max(a, b); k++) r.Add(k);
                        i += 2;
                    }
                    else r.Add(a);
                }
                else lists?.getByName(t[i])?.expand(lists, r, seen);
            }
        }

        public List<StructObj> objects()
        {
            if (this is SAPGroup g) return g.getObjects();
            List<StructObj> r = new List<StructObj>();
            // Without its own model or a global one there is nothing to resolve, so the result is
            // empty.
            StructureAnalysisModel m = Model ?? ggGHUtil.gModel;
            if (m == null) return r;
            StructRegistry q = m.ModelRegistry;
            List<int> ids = expandIDs(q.ListManager);
            void add<T>(StructMgr<T> mgr) where T : StructObj
            {
                foreach (int i in ids)
                    if (mgr[i] != null) r.Add(mgr[i]);
            }
            if (Type == StructListType.NODE) add(q.NodeManager);
            // ELEMENT collects from both frames and plates; ids absent from a manager are skipped.
            if (Type == StructListType.ELEMENT || Type == StructListType.MEMBER) add(q.FrameManager);
            if (Type == StructListType.ELEMENT || Type == StructListType.AREA) add(q.PlateManager);
            if (Type == StructListType.LINE) add(q.LineManager);
            return r;
        }
    }
}
