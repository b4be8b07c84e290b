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
        public double MergeTolerance = 0.001;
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
                MergeTolerance = src.MergeTolerance;
                for (int i = 0; i < all.Count; i++) all[i].CopyFrom(src.all[i]);
            }
        }
        StructMgr<T> mk<T>(Func<int, string, T> f = null) where T : StructObj
        {
            StructMgr<T> m = new StructMgr<T>(mModel, f);
            all.Add(m);
            return m;
        }
        public void clear(bool b)
        {
            foreach (StructMgr m in all) m.Clear();
        }

        public SAPNode establishNode(Point3d p, ref int lo, double tol, out bool isNew) => find(NodeManager, p, ref lo, tol, out isNew, (id, q) => new SAPNode(id, q));
        public SAPNode establishNode(Point3d p, ref int lo, out bool isNew) => establishNode(p, ref lo, mModel.Tolerance, out isNew);
        public StructNode establishPoint(Point3d p, ref int lo, double tol, out bool isNew) => find(PointManager, p, ref lo, tol, out isNew, (id, q) => new StructNode(id, q));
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
        public void addNode(SAPNode n) => NodeManager.Add(n);
        public void addPoint(StructNode p) => PointManager.Add(p);
        public void removePoint(StructNode p, bool b) => PointManager.Remove(p.cGUID);
        public void releaseNode(SAPNode n)
        {
            n.UseCount--;
            if (n.UseCount <= 0 && n.ConnectedElements.Count == 0 && n.ConnectedLines.Count == 0) NodeManager.Remove(n.cGUID);
        }
        internal void register(StructObj o, int[] ids, bool add)
        {
            if (ids == null) return;
            foreach (int id in ids)
            {
                SAPNode n = NodeManager[id];
                if (n == null) continue;
                n.ConnectedElements.Remove(o);
                if (add) n.ConnectedElements.Add(o);
            }
        }
        public void addFrame(SAPFrame f) { FrameManager.Add(f); register(f, f.NodeIDs, true); }
        public void removeFrame(SAPFrame f, bool b) { register(f, f.NodeIDs, false); FrameManager.Remove(f.cGUID); }
        public void addArea(SAPArea a) { PlateManager.Add(a); register(a, a.NodeIDs, true); }
        public void removeArea(SAPArea a, bool remove)
        {
            register(a, a.NodeIDs, false);
            if (remove) PlateManager.Remove(a.cGUID);
        }
        public void removeSolid(SAPSolid s, bool remove)
        {
            if (s == null) return;
            register(s, s.NodeIDs, false);
            if (remove) SolidManager.Remove(s.cGUID);
        }
        public void addLine(StructLine l)
        {
            LineManager.Add(l);
            foreach (int id in l.NodeIDs)
            {
                SAPNode n = NodeManager[id];
                if (n != null && !n.ConnectedLines.Contains(l)) n.ConnectedLines.Add(l);
            }
        }
        public void removeLine(int id)
        {
            StructLine l = LineManager[id];
            if (l == null) return;
            LineManager.Remove(id);
            foreach (int i in l.NodeIDs)
            {
                SAPNode n = NodeManager[i];
                if (n == null) continue;
                n.ConnectedLines.Remove(l);
                releaseNode(n);
            }
        }
        public void deleteByGuid(RhinoDoc doc, Guid g)
        {
            doc.Objects.Delete(g);
            if (g == Guid.Empty) return;
            foreach (SAPFrame f in FrameManager.Where(x => x.Guid == g).ToList()) removeFrame(f, true);
            foreach (SAPArea a in PlateManager.Where(x => x.Guid == g).ToList()) removeArea(a, true);
            foreach (StructLine l in LineManager.Where(x => x.Guid == g).ToList()) removeLine(l.cGUID);
            foreach (SAPNode n in NodeManager.Where(x => x.Guid == g).ToList()) NodeManager.Remove(n.cGUID);
            foreach (StructNode p in PointManager.Where(x => x.Guid == g).ToList()) PointManager.Remove(p.cGUID);
        }
    }
}
