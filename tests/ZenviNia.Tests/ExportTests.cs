/*
 * Builds one small model and checks that it comes out correctly through decomposition into lists,
 * IFC export, DSTV export and IFC round trips. The model has four nodes, one restrained node, one
 * cable and one slab area. Each test calls Model with its own database id, so it starts from a
 * fresh global registry. The IFC tests read the written STEP text and count entity lines with
 * Count. The extraction tests feed the in-memory IFC database into a new StructureAnalysisModel
 * and compare the names, points and properties they get back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Tests
{
    [Collection("model")]
    public class ExportTests
    {
        /// <summary>
        /// Establishes a node at (x, y, 0) with merge tolerance tol, then raises UseCount so
        /// releases treat it as held.
        /// </summary>
        static SAPNode Node(StructRegistry r, double x, double y, double tol = 0.001)
        {
            int lo = 1;
            SAPNode n = r.establishNode(new Point3d(x, y, 0), ref lo, tol, out bool _);
            n.UseCount++;
            return n;
        }

        // two nodes joined by a cable, an area on them and two more
        static StructRegistry Model(ulong id)
        {
            // The nodes are a (0,0), b (3,0), c (3,2) and d (0,2). Only a is named, and it is
            // fixed in the first three restraint slots. The 3-unit cable a–b uses section IPE200
            // of material S355. The area spans all four corners, with a 2D property found or
            // created under the name "Slab" and a plate id drawn from generateNewGuid.
            ggGHUtil.changeDatabase(id);
            ggGHUtil.resetDatabase();
            StructRegistry r = ggGHUtil.gModel.ModelRegistry;
            SAPNode a = Node(r, 0, 0), b = Node(r, 3, 0), c = Node(r, 3, 2), d = Node(r, 0, 2);
            a.Name = "N1";
            a.Restraints = new[] { true, true, true, false, false, false };
            r.MaterialManager.Add(new StructMaterial(1, "S355"));
            r.SectionManager.Add(new SAPSect(1, "IPE200", r.MaterialManager[1]));
            ggGHUtil.allocateCable(r.SectionManager[1], a.cGUID, b.cGUID, Point3d.Unset, Point3d.Unset, null, default(SAPCableType), 1, 0, 0, 0, false, false, 1, 1, 0.001);
            r.addArea(new SAPArea(r.PlateManager.generateNewGuid(1), r.Prop2DManager.establishByName("Slab").cGUID, new[] { a.cGUID, b.cGUID, c.cGUID, d.cGUID }));
            return r;
        }

        /// <summary>
        /// Counts occurrences as the number of split pieces minus one. For example, "xaxa" split on
        /// "a" gives 3 pieces, so the count is 2.
        /// </summary>
        static int Count(string text, string what) => text.Split(new[] { what }, System.StringSplitOptions.None).Length - 1;

        [Fact]
        public void DecomposeFillsAndNames()
        {
            Model(6601);
            var beams = new List<IStructBeam>();
            var secs = new List<StructPropSec>();
            // Returns one name list per category, in argument order: nodes, beams, areas,
            // materials, sections, 2D properties, lists, patterns, cases and combinations. The
            // counts below are therefore 4,1,1,1,1,1 followed by four zeros.
            var names = ggGHUtil.ModelDecompose(new List<StructNode>(), beams, new List<SAPArea>(), new List<StructMaterial>(), secs, new List<Struct2DProp>(),
                new List<StructList>(), new List<SAPLoadPattern>(), new List<SAPLoadCase>(), new List<StructLoadCaseCombination>());
            Assert.Equal(new[] { 4, 1, 1, 1, 1, 1, 0, 0, 0, 0 }, names.Select(l => l.Count));
            Assert.Equal(new[] { "N1", "Cable1", "S355", "IPE200", "Slab" }, new[] { names[0][0], names[1][0], names[3][0], names[4][0], names[5][0] });
            Assert.IsType<SAPCable>(Assert.Single(beams));
            Assert.Same(ggGHUtil.gModel.ModelRegistry.SectionManager[1], Assert.Single(secs));
        }

        [Fact]
        public void ExportToIfcWritesStep()
        {
            Model(6602);
            // The overload without a path returns the IFC database itself.
            Assert.NotNull(ggGHUtil.ExportToIFC(ModelView.Ifc4DesignTransfer).Project);
            string path = Path.GetTempFileName();
            Assert.True(ggGHUtil.ExportToIFC(ModelView.Ifc4DesignTransfer, path, new StructureAnalysisModel.ConvertToIfcOptions()));
            string text = File.ReadAllText(path);
            // The file must be an ISO 10303-21 STEP file with \n line endings and the design
            // transfer view in its description.
            Assert.StartsWith("ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION(('ViewDefinition [DesignTransferView", text);
            // There is one analysis model, one point connection per node (4), one curve member for
            // the cable and one surface member for the slab. The boundary condition with .T. comes
            // from the restrained node.
            Assert.Equal(new[] { 1, 4, 1, 1 }, new[] { "ANALYSISMODEL(", "POINTCONNECTION(", "CURVEMEMBER(", "SURFACEMEMBER(" }.Select(e => Count(text, "=IFCSTRUCTURAL" + e)));
            Assert.Contains("IFCBOUNDARYNODECONDITION($,IFCBOOLEAN(.T.)", text);
            Assert.EndsWith("END-ISO-10303-21;\n", text);

            // no analysis model
            Assert.True(ggGHUtil.ExportToIFC(ModelView.Ifc4ReferenceView, path, new StructureAnalysisModel.ConvertToIfcOptions { GenerateStructureAnalysis = false }));
            text = File.ReadAllText(path);
            Assert.Contains("ReferenceView", text);
            // With GenerateStructureAnalysis off, the reference view holds only the project and no
            // structural entities.
            Assert.Equal(new[] { 1, 0 }, new[] { Count(text, "=IFCPROJECT("), Count(text, "IFCSTRUCTURAL") });
            File.Delete(path);
        }

        [Fact]
        public void ExportToDstvWritesParts()
        {
            Model(6603);
            string path = Path.GetTempFileName();
            Assert.True(ggGHUtil.ExportToDSTV(path));
            string[] lines = File.ReadAllLines(path).Select(l => l.Trim()).ToArray();
            // The only two-character lines starting with a letter are ST and EN, the block's
            // opening and closing markers.
            Assert.Equal(new[] { "ST", "EN" }, lines.Where(l => l.Length == 2 && char.IsLetter(l[0])));
            Assert.Equal(new[] { "Cable1", "S355", "1", "IPE200", "I", "3000.00" }, lines.Skip(4).Take(6));
        }

        [Fact]
        public void DstvHeaderHoldsSectionDimensions()
        {
            SAPSect s = Model(6606).SectionManager[1];
            s.Profile = new StructBaseProperties("IPE200");
            s.Name = "Column"; // the name tells no shape
            string path = Path.GetTempFileName();
            Assert.True(ggGHUtil.ExportToDSTV(path));
            string[] lines = File.ReadAllLines(path).Select(l => l.Trim()).ToArray();
            Assert.Equal(new[] { "I", "3000.00", "200.00", "100.00", "8.50", "5.60", "0.00" }, lines.Skip(8).Take(7));
            Assert.Equal(22, lines.Length);
        }

        [Fact]
        public void IfcKeepsSectionShapes()
        {
            StructRegistry r = Model(6607);
            // The box profile is given in millimetre units and comes back with dimensions 0.2, 0.1
            // and 0.008, a factor of 1/1000. The section keeps its name IPE200 because only the
            // profile changed.
            ggGHUtil.gModel.Units = StructureAnalysisModel.UNITS.N_mm_C;
            r.SectionManager[1].Profile = StructBaseProperties.Parse("P:BOX 200 100 8");
            var back = new StructureAnalysisModel();
            ggGHUtil.gModel.toIfc(ModelView.Ifc4DesignTransfer, null).Project.extractStructureAnalysis(back, null);
            StructBaseProperties p = back.ModelRegistry.SectionManager.getByName("IPE200").Profile;
            Assert.Equal(StructBaseProperties.Shape.BOX, p.Type);
            Assert.Equal(new[] { 0.2, 0.1, 0.008 }, p.Dims.Select(d => System.Math.Round(d, 9)));
        }

        [Fact]
        public void ExtractGivesModelBackMergingNodes()
        {
            StructRegistry src = Model(6605);
            // Tolerance -1 keeps this point as a fifth node in the source. Extraction still yields
            // 4 nodes, so it does not survive as a separate node.
            Node(src, 3.0005, 2, -1); // a lone node within MergeTolerance of a corner
            var db = ggGHUtil.gModel.toIfc(ModelView.Ifc4DesignTransfer, new StructureAnalysisModel.ConvertToIfcOptions());
            Assert.NotNull(db.Project.RootElement().FindStructAnalysisModel(true));
            var back = new StructureAnalysisModel();
            db.Project.extractStructureAnalysis(back, new IfcStructuralAnalysisModel.ConvertFromIfcOptions());
            var r = back.ModelRegistry;
            Assert.Equal(4, r.NodeManager.Count);
            Assert.Equal(new[] { true, true, true, false, false, false }, r.NodeManager.getByName("N1").Restraints);
            // One frame comes back, with its name, its section and its end points (0,0,0) and
            // (3,0,0). The area returns the same corner points in the same order.
            SAPFrame f = Assert.Single(r.FrameManager);
            Assert.Equal(new[] { "Cable1", "IPE200" }, new[] { f.Name, r.SectionManager[f.PropID].Name });
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(3, 0, 0) }, f.NodeIDs.Select(i => r.NodeManager[i].Point));
            SAPArea a = Assert.Single(r.PlateManager);
            Assert.Equal(src.PlateManager.First().NodeIDs.Select(i => src.NodeManager[i].Point), a.NodeIDs.Select(i => r.NodeManager[i].Point));
            Assert.Equal("Slab", r.Prop2DManager[a.PropID].Name);
        }
    }
}
