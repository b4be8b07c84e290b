using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructGrids;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure
{
    /// <summary>
    /// The model's objects, one manager per kind, and the links between nodes and the elements
    /// and lines that use them.
    /// </summary>
    public partial class StructRegistry
    {
        internal StructureAnalysisModel mModel;
        readonly List<StructMgr> all = new List<StructMgr>();
        public double cry = 0.001;
        public readonly StructMgr<SAPNode> NodeManager;
        public readonly StructMgr<StructNode> PointManager;
        public readonly StructMgr<StructLine> LineManager;
        public readonly StructMgr<SAPFrame> FrameManager;
        public readonly StructMgr<SAPArea> PlateManager;
        public readonly StructMgr<SAPSolid> SolidManager;
        public readonly StructMgr<StructObj> SolidPropManager;
        public readonly StructMgr<SAPSect> SectionManager;
        public readonly StructMgr<Struct2DProp> Prop2DManager;
        public readonly StructMgr<StructPropSpring> SpringManager;
        public readonly StructMgr<StructMaterial> MaterialManager;
        public readonly StructMgr<StructList> ListManager;
        public readonly StructMgr<StructConstraint> ConstraintManager;
        public readonly StructMgr<StructAxis> AxisManager;
        public readonly StructMgr<StructGridLine> GridLineManager;
        public readonly StructMgr<StructStage> StageManager;
        public readonly StructMgr<SAPMassSource> MassSourceManager;
        public readonly StructMgr<ResponseSpectra> ResponseSpectraManager;
        public readonly StructMgr<SAPSectionCut> SectionCutManager;
        public readonly StructMgr<SAPLoadPattern> LoadPatternManager;
        public readonly StructMgr<SAPLoadCase> LoadCaseManager;
        public readonly StructMgr<StructTask> TaskManager;
        public readonly StructMgr<StructLoadCaseCombination> LoadCaseCombinationManager;
        public readonly StructMgr<StructLoad> LoadManager;

        public StructRegistry(StructureAnalysisModel model, StructRegistry src = null)
        {
            mModel = model;
            NodeManager = mk<SAPNode>();
            PointManager = mk<StructNode>();
            LineManager = mk<StructLine>();
            FrameManager = mk<SAPFrame>();
            PlateManager = mk<SAPArea>();
            SolidManager = mk<SAPSolid>();
            SolidPropManager = mk<StructObj>();
            SectionManager = mk<SAPSect>();
            Prop2DManager = mk<Struct2DProp>((id, name) => new SAPShell(id, name));
            SpringManager = mk<StructPropSpring>();
            MaterialManager = mk<StructMaterial>();
            ListManager = mk<StructList>();
            ConstraintManager = mk<StructConstraint>();
            AxisManager = mk<StructAxis>();
            GridLineManager = mk<StructGridLine>();
            StageManager = mk<StructStage>();
            MassSourceManager = mk<SAPMassSource>();
            ResponseSpectraManager = mk<ResponseSpectra>();
            SectionCutManager = mk<SAPSectionCut>();
            LoadPatternManager = mk<SAPLoadPattern>();
            LoadCaseManager = mk<SAPLoadCase>();
            TaskManager = mk<StructTask>();
            LoadCaseCombinationManager = mk<StructLoadCaseCombination>((id, name) => new StructLoadCaseCombination(id, name, default(StructLoadCaseCombination.Type), new List<StructAnalysisCase>(), new List<double>(), new List<StructLoadCaseCombination>(), new List<double>(), ""));
            LoadManager = mk<StructLoad>();
            if (src != null)
            {
                cry = src.cry;
                for (int i = 0; i < all.Count; i++) all[i].CopyFrom(src.all[i]);
            }
        }
        StructMgr<T> mk<T>(Func<int, string, T> f = null) where T : StructObj
        {
            StructMgr<T> m = new StructMgr<T>(mModel, f);
            all.Add(m);
            return m;
        }
        public void ctl(bool b)
        {
            foreach (StructMgr m in all) m.Clear();
        }

        public SAPNode cto(Point3d p, ref int lo, double tol, out bool isNew) => find(NodeManager, p, ref lo, tol, out isNew, (id, q) => new SAPNode(id, q));
        public SAPNode ctn(Point3d p, ref int lo, out bool isNew) => cto(p, ref lo, mModel.cqe, out isNew);
        public StructNode ctt(Point3d p, ref int lo, double tol, out bool isNew) => find(PointManager, p, ref lo, tol, out isNew, (id, q) => new StructNode(id, q));
        static T find<T>(StructMgr<T> m, Point3d p, ref int lo, double tol, out bool isNew, Func<int, Point3d, T> make) where T : StructNode
        {
            T n = near(m, p, tol);
            isNew = n == null;
            if (isNew)
            {
                lo = m.generateNewGuid(lo);
                m.Add(n = make(lo, p));
            }
            return n;
        }
        static T near<T>(StructMgr<T> m, Point3d p, double tol) where T : StructNode
        {
            T best = null;
            double bd = double.MaxValue;
            if (tol >= 0)
                foreach (T n in m)
                {
                    double d = n.Point.DistanceTo(p);
                    if (d <= tol && d < bd) { best = n; bd = d; }
                }
            return best;
        }
        public void cub(SAPNode n) => NodeManager.Add(n);
        public void cuc(StructNode p) => PointManager.Add(p);
        public void cuf(StructNode p, bool b) => PointManager.Remove(p.cGUID);
        public void cui(SAPNode n)
        {
            n.cnt--;
            if (n.cnt <= 0 && n.cnp.Count == 0 && n.cns.Count == 0) NodeManager.Remove(n.cGUID);
        }
        internal void reg(StructObj o, int[] ids, bool add)
        {
            if (ids == null) return;
            foreach (int id in ids)
            {
                SAPNode n = NodeManager[id];
                if (n == null) continue;
                n.cnp.Remove(o);
                if (add) n.cnp.Add(o);
            }
        }
        public void cua(SAPFrame f) { FrameManager.Add(f); reg(f, f.dih, true); }
        public void cuv(SAPFrame f, bool b) { reg(f, f.dih, false); FrameManager.Remove(f.cGUID); }
        public void cty(SAPArea a) { PlateManager.Add(a); reg(a, a.dih, true); }
        public void cuu(SAPArea a, bool remove)
        {
            reg(a, a.dih, false);
            if (remove) PlateManager.Remove(a.cGUID);
        }
        public void cup(SAPSolid s, bool remove)
        {
            if (s == null) return;
            reg(s, s.dih, false);
            if (remove) SolidManager.Remove(s.cGUID);
        }
        public void ctz(StructLine l)
        {
            LineManager.Add(l);
            foreach (int id in l.cms)
            {
                SAPNode n = NodeManager[id];
                if (n != null && !n.cns.Contains(l)) n.cns.Add(l);
            }
        }
        public void cuj(int id)
        {
            StructLine l = LineManager[id];
            if (l == null) return;
            LineManager.Remove(id);
            foreach (int i in l.cms)
            {
                SAPNode n = NodeManager[i];
                if (n == null) continue;
                n.cns.Remove(l);
                cui(n);
            }
        }
        public void cuo(RhinoDoc doc, Guid g)
        {
            doc.Objects.Delete(g);
            if (g == Guid.Empty) return;
            foreach (SAPFrame f in FrameManager.Where(x => x.Guid == g).ToList()) cuv(f, true);
            foreach (SAPArea a in PlateManager.Where(x => x.Guid == g).ToList()) cuu(a, true);
            foreach (StructLine l in LineManager.Where(x => x.Guid == g).ToList()) cuj(l.cGUID);
            foreach (SAPNode n in NodeManager.Where(x => x.Guid == g).ToList()) NodeManager.Remove(n.cGUID);
            foreach (StructNode p in PointManager.Where(x => x.Guid == g).ToList()) PointManager.Remove(p.cGUID);
        }
    }
}
