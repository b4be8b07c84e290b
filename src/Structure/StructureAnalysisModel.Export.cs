using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure
{
    public partial class StructureAnalysisModel
    {
        public class ConvertToIfcOptions { public bool GenerateStructureAnalysis = true; }
        public class ProjectInfo { public string Title = "", SubTitle = ""; }
        public ProjectInfo Project = new ProjectInfo();

        public List<List<string>> decompose(List<StructNode> nodes, List<IStructBeam> linElems, List<SAPArea> finElems, List<StructMaterial> mats, List<StructPropSec> sps, List<Struct2DProp> aps, List<StructList> lists, List<SAPLoadPattern> patterns, List<SAPLoadCase> tasks, List<StructLoadCaseCombination> combinations)
        {
            return new List<List<string>> { fill(nodes, ModelRegistry.NodeManager), fill(linElems, ModelRegistry.FrameManager), fill(finElems, ModelRegistry.PlateManager), fill(mats, ModelRegistry.MaterialManager), fill(sps, ModelRegistry.SectionManager),
                fill(aps, ModelRegistry.Prop2DManager), fill(lists, ModelRegistry.ListManager), fill(patterns, ModelRegistry.LoadPatternManager), fill(tasks, ModelRegistry.LoadCaseManager), fill(combinations, ModelRegistry.LoadCaseCombinationManager) };
        }

        static List<string> fill<T, S>(List<T> list, IEnumerable<S> objs) where S : StructObj, T
        {
            List<string> names = new List<string>();
            foreach (S o in objs)
            {
                list?.Add(o);
                names.Add(o.Name);
            }
            return names;
        }

        public DatabaseIfc toIfc(ModelView view, ConvertToIfcOptions options)
        {
            DatabaseIfc db = new DatabaseIfc(view);
            IfcProject proj = new IfcProject(db, string.IsNullOrEmpty(Project.Title) ? "Project" : Project.Title) { LongName = Project.SubTitle };
            if (options != null && !options.GenerateStructureAnalysis)
                return db;
            IfcStructuralAnalysisModel sam = new IfcStructuralAnalysisModel(proj, Project.Title);
            double s = LengthToMeters;
            Dictionary<int, IfcStructuralPointConnection> conns = new Dictionary<int, IfcStructuralPointConnection>();
            foreach (SAPNode n in ModelRegistry.NodeManager)
                conns[n.cGUID] = new IfcStructuralPointConnection(sam, n.Name, n.Point * s, n.Restraints);
            foreach (SAPFrame f in ModelRegistry.FrameManager)
            {
                if (f.NodeIDs == null || f.NodeIDs.Length < 2 || !conns.ContainsKey(f.NodeIDs[0]) || !conns.ContainsKey(f.NodeIDs[1]))
                    continue;
                IfcStructuralCurveMember m = new IfcStructuralCurveMember(sam, f.Name, conns[f.NodeIDs[0]], conns[f.NodeIDs[1]], f is SAPCable);
                SAPSect sec = ModelRegistry.SectionManager[f.PropID];
                if (sec == null)
                    continue;
                m.Profile = db.Profile(sec.Name, sec.Profile, s);
                m.Material = matName(sec);
                db.Associate("P" + sec.cGUID, () => new IfcBase(db, "IFCMATERIALPROFILESET", sec.Name, null, new object[] {
                    new IfcBase(db, "IFCMATERIALPROFILE", sec.Name, null, db.Material(m.Material), m.Profile, null, null) }, null), m);
            }
            foreach (SAPArea a in ModelRegistry.PlateManager)
            {
                if (a.NodeIDs == null || a.NodeIDs.Any(id => !conns.ContainsKey(id)))
                    continue;
                IfcStructuralSurfaceMember m = new IfcStructuralSurfaceMember(sam, a.Name, a.NodeIDs.Select(id => conns[id]).ToArray());
                Struct2DProp p = ModelRegistry.Prop2DManager[a.PropID];
                if (p == null)
                    continue;
                m.Prop = p.Name;
                db.Associate("A" + p.cGUID, () => new IfcBase(db, "IFCMATERIALLAYERSET", new object[] {
                    new IfcBase(db, "IFCMATERIALLAYER", db.Material(matName(p)), 0.0, null, p.Name, null, null, null) }, p.Name, null), m);
            }
            return db;
        }

        public DSTV.DatabaseDSTV toDSTV()
        {
            DSTV.DatabaseDSTV db = new DSTV.DatabaseDSTV();
            foreach (SAPFrame f in ModelRegistry.FrameManager)
            {
                SAPSect sec = ModelRegistry.SectionManager[f.PropID];
                SAPNode a = f.NodeIDs == null || f.NodeIDs.Length < 2 ? null : ModelRegistry.NodeManager[f.NodeIDs[0]];
                SAPNode b = a == null ? null : ModelRegistry.NodeManager[f.NodeIDs[1]];
                if (sec == null || b == null)
                    continue;
                db.Parts.Add(new DSTV.DatabaseDSTV.Part
                {
                    Piece = string.IsNullOrEmpty(f.Name) ? f.cGUID.ToString() : f.Name,
                    Profile = sec.Name,
                    Shape = sec.Profile?.Type ?? StructBaseProperties.Shape.NONE,
                    Material = matName(sec),
                    Length = a.Point.DistanceTo(b.Point) * LengthToMeters * 1000,
                    Section = DSTV.DatabaseDSTV.Section(sec.Profile, LengthToMeters * 1000)
                });
            }
            return db;
        }

        string matName(StructPropSec p) => ModelRegistry.MaterialManager[p.MATERIALID]?.Name;
        string matName(Struct2DProp p) => ModelRegistry.MaterialManager[p.MATERIALID]?.Name;
    }
}
