/*
 * Integration tests that round-trip a model through the analysis program reached over the CSiAPIv1
 * COM API. A model is baked to a file or to the running program, then read back into another
 * database and compared. The instance fields are the output lists that extractModel and
 * extractModelCOM fill; xUnit creates a new class instance for each test, so they start empty. The
 * helpers reset a database, close any running instance, and return a temp path with any old file
 * deleted. Each test ends with ApplicationExit so no program instance carries over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CSiAPIv1;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Tests
{
    [Collection("model")]
    public class SapLinkTests
    {
        /// <summary>
        /// COM ProgID used both to create the program and to attach to a running instance.
        /// </summary>
        const string ProgID = "CSI.SAP2000.API.SapObject";
        List<StructNode> nodes = new();
        List<IStructBeam> beams = new();
        List<SAPArea> areas = new();
        List<StructMaterial> mats = new();
        List<StructPropSec> secs = new();
        List<Struct2DProp> shells = new();
        List<StructList> lists = new();
        List<SAPLoadPattern> pats = new();
        List<SAPLoadCase> cases = new();
        List<StructLoadCaseCombination> combos = new();

        /// <summary>
        /// Switches to the given database id, resets it and returns its registry.
        /// </summary>
        static StructRegistry Reg(ulong id)
        {
            ggGHUtil.changeDatabase(id);
            ggGHUtil.resetDatabase();
            return ggGHUtil.gModel.ModelRegistry;
        }
        /// <summary>
        /// Attaches to a running instance and exits it without saving; any exception, such as when
        /// nothing is running, is swallowed.
        /// </summary>
        static void Exit()
        {
            try { new Helper().GetObject(ProgID).ApplicationExit(false); } catch { }
        }
        /// <summary>
        /// File.Delete does not throw for a missing file, so the returned path names no file
        /// whatever earlier runs left there.
        /// </summary>
        static string Temp(string name)
        {
            string p = Path.Combine(Path.GetTempPath(), name);
            File.Delete(p);
            return p;
        }

        [Fact]
        public void BakedFileReadsBackAsTheSameModel()
        {
            StructRegistry q = Reg(11001);
            int lo = 1;
            // The model has three nodes with node a fixed in translation, a material and an
            // I-section given by dimensions, a shell, a frame a–b and a triangular area. It also
            // has node group "Ends" over 1 and 2, pattern "Dead" with self weight 1, static case
            // DL, envelope combination ULS at 1.35, and a downward nodal load on b.
            SAPNode a = q.establishNode(new Point3d(0, 0, 0), ref lo, 0.001, out _), b = q.establishNode(new Point3d(4, 0, 3), ref lo, 0.001, out _), c = q.establishNode(new Point3d(0, 3, 0), ref lo, 0.001, out _);
            a.Restraints = new[] { true, true, true, false, false, false };
            ggGHUtil.allocateMaterial(new StructMaterial(0, "S355"));
            q.SectionManager.Add(new SAPSect(1, "I200", q.MaterialManager[1]) { Profile = StructBaseProperties.Parse("P:I 0.2 0.1 0.0085 0.0056"), ByDimensions = true });
            ggGHUtil.allocate2dProp(new SAPShell(0, "Slab"));
            q.addFrame(new SAPFrame(1, 1, a.cGUID, b.cGUID));
            q.addArea(new SAPArea(1, 1, new[] { a.cGUID, b.cGUID, c.cGUID }));
            q.ListManager.Add(new StructList(1, "Ends", StructListType.NODE, "1 2"));
            q.LoadPatternManager.Add(new SAPLoadPattern(1, "Dead", 1));
            q.LoadCaseManager.Add(new SAPLoadCaseStatic("DL", new List<SAPLoadPattern> { q.LoadPatternManager[1] }, new List<double> { 1 }) { cGUID = 1 });
            q.LoadCaseCombinationManager.Add(new StructLoadCaseCombination(1, "ULS", StructLoadCaseCombination.Type.Envelope, new List<StructAnalysisCase> { q.LoadCaseManager[1] }, new List<double> { 1.35 }, null, null, "uls"));
            q.LoadManager.Add(new StructLoadNode(1, b.cGUID, new Vector3d(0, 0, -10), Vector3d.Zero) { cGUID = 1 });
            string path = Temp("saplink.sdb");
            // bakeVirtual writes the registry to DocumentPath.
            ggGHUtil.bakeVirtual(new StructureAnalysisModel.BakeOptions { DocumentPath = path });
            Assert.True(File.Exists(path));

            // Reading into a fresh database 11002 fills the field lists. Nodes are compared by id
            // and point in registry order.
            Reg(11002);
            ggGHUtil.extractModel(path, true, nodes, beams, areas, mats, secs, shells, lists, pats, cases, combos);
            Assert.Equal(q.NodeManager.Select(n => n.cGUID + " " + n.Point), nodes.Select(n => n.cGUID + " " + n.Point));
            Assert.Equal(a.Restraints, nodes[0].Restraints);
            SAPFrame f = Assert.IsType<SAPFrame>(Assert.Single(beams));
            Assert.Equal(new[] { 1, 2 }, f.NodeIDs);
            Assert.Equal(new[] { 1, 2, 3 }, Assert.Single(areas).NodeIDs);
            StructPropSec s = Assert.Single(secs);
            // The section keeps its name, an id equal to the frame's PropID, material S355, shape
            // I, and 0.0056 as its fourth dimension.
            Assert.Equal(new object[] { "I200", f.PropID, "S355", StructBaseProperties.Shape.I, 0.0056 }, new object[] { s.Name, s.cGUID, mats.Single(x => x.cGUID == s.MATERIALID).Name, s.Profile.Type, s.Profile.Dims[3] });
            Assert.Equal(Assert.Single(shells).cGUID, areas[0].PropID);
            Assert.Equal(1.0, Assert.Single(pats).SelfWeight);
            SAPLoadCase lc = Assert.IsType<SAPLoadCaseStatic>(Assert.Single(cases));
            Assert.Equal(new object[] { "DL", pats[0], 1.0 }, new object[] { lc.Name, lc.Patterns[0], lc.Factors[0] });
            StructLoadCaseCombination cb = Assert.Single(combos);
            Assert.Equal(new object[] { "ULS", StructLoadCaseCombination.Type.Envelope, lc.cGUID, 1.35, "uls" }, new object[] { cb.Name, cb.mType, cb.mSAPLoadCases[0], cb.mFactorsCases[0], cb.mDescription });
            // The node list comes back as a SAPGroup, and GetListElements resolves it to ids 1 and
            // 2.
            StructList g = Assert.IsType<SAPGroup>(Assert.Single(lists));
            Assert.Equal("Ends", g.Name);
            Assert.Equal(new[] { 1, 2 }, ggGHUtil.GetListElements(g.cGUID).Select(o => o.cGUID));
            Exit();
        }

        [Fact]
        public void ExtractModelCOMReadsTheRunningProgram()
        {
            Reg(11003);
            // Starts the program in kN_mm_C and builds two points 2000 apart, a 300 × 200
            // rectangular section, a frame between the points and a Live pattern, all directly
            // through the API.
            cOAPI api = new Helper().CreateObjectProgID(ProgID);
            api.ApplicationStart(eUnits.kN_mm_C);
            cSapModel m = api.SapModel;
            string p1 = "", p2 = "", fr = "";
            m.PointObj.AddCartesian(0, 0, 0, ref p1, "A");
            m.PointObj.AddCartesian(2000, 0, 0, ref p2, "B");
            m.PropFrame.SetRectangle("R", "S275", 300, 200);
            m.FrameObj.AddByPoint(p1, p2, ref fr, "R");
            m.LoadPatterns.Add("Live", eLoadPatternType.Live);

            // extractModelCOM reads the running instance. 2000 and 300 arrive as 2.0 and 0.3, a
            // factor of 1000. The frame's node ids match the extracted nodes, and the single case
            // read back uses the Live pattern.
            ggGHUtil.extractModelCOM(nodes, beams, areas, mats, secs, shells, lists, pats, cases, combos);
            Assert.Equal(new[] { "A", "B" }, nodes.Select(n => n.Name));
            Assert.Equal(2.0, nodes[1].Point.X, 9);
            Assert.Equal(0.3, secs[0].Profile.Dims[0], 9);
            Assert.Equal(new[] { nodes[0].cGUID, nodes[1].cGUID }, ((SAPFrame)Assert.Single(beams)).NodeIDs);
            Assert.Equal("Live", Assert.Single(pats).Name);
            Assert.Equal("Live", Assert.Single(cases).Patterns[0].Name);
            api.ApplicationExit(false);
        }

        [Fact]
        public void ComCallsActOnTheRunningProgram()
        {
            Reg(11004);
            // comNew starts an empty model. The point is saved to a file, and a second comNew
            // leaves zero points.
            ggGHUtil.comNew();
            cSapModel m = new Helper().GetObject(ProgID).SapModel;
            string p = "";
            m.PointObj.AddCartesian(1, 2, 3, ref p);
            string path = Temp("saplink2.sdb");
            m.File.Save(path);
            ggGHUtil.comNew();
            int n = 0;
            string[] names = null;
            m.PointObj.GetNameList(ref n, ref names);
            Assert.Equal(0, n);
            // comExtract opens the saved file and reads its single point into the registry, and
            // ApiHandle keeps the same program model.
            ggGHUtil.comExtract(path);
            Assert.Equal(new Point3d(1, 2, 3), Assert.Single(ggGHUtil.gModel.ModelRegistry.NodeManager).Point);
            Assert.Same(m, ggGHUtil.gModel.ApiHandle.SapModel);
            // comRemove clears ApiHandle while the program keeps running, and openAndRead on a
            // missing file returns false.
            ggGHUtil.comRemove();
            Assert.Null(ggGHUtil.gModel.ApiHandle);
            Assert.NotNull(new Helper().GetObject(ProgID));
            Assert.False(ggGHUtil.gModel.openAndRead(Temp("missing.sdb")));
            Exit();
        }

        [Fact]
        public void BakesAllKindsReadsLoadsBack()
        {
            // Builds one of each element kind in kN_mm_C with merge tolerance 1. These include a
            // spring and a diaphragm constraint on nodes, a rotated local axis, a frame with angle
            // π/2 and an I-end offset, a link, a tendon, a max-sag cable and an area, plus eleven
            // loads.
            StructRegistry q = Reg(11006);
            ggGHUtil.gModel.Units = StructureAnalysisModel.UNITS.kN_mm_C;
            int lo = 1;
            // N captures lo, so each node takes the next free id.
            SAPNode N(double x, double y) => q.establishNode(new Point3d(x, y, 0), ref lo, 1, out _);
            SAPNode a = N(0, 0), b = N(4, 0), c = N(0, 3);
            a.Restraints = new[] { true, true, true, false, false, false }; a.Spring = b.Constraint = 1;
            b.LocalAxis = new Plane(Point3d.Origin, Vector3d.YAxis, -Vector3d.XAxis);
            q.SpringManager.Add(new StructPropSpring(1, "K", default, 0, 0, 5, 0));
            q.ConstraintManager.Add(new SAPConstraintDiaphragm("D", null, SAPConstraintDiaphragm.AXIS.Z, null, true) { cGUID = 1 });
            q.MaterialManager.Add(new StructMaterial(1, "C30")); q.Prop2DManager.Add(new SAPShell(1, "S") { MATERIALID = 1 });
            q.SectionManager.Add(new SAPSectLink(2, "L")); q.SectionManager.Add(new SAPSectTendon(3, "T"));
            q.addFrame(new SAPFrame(1, 0, 1, 2) { Angle = Math.PI / 2, EndOffsets = new[] { Vector3d.ZAxis, default } });
            q.addFrame(new SAPLink(2, 2, 2, 3)); q.addFrame(new SAPTendon(4, 3, 3, 2));
            q.addFrame(new SAPCable(3, 1, 3, SAPCableType.MaxSag, 4, 0, 0, 150, false, false));
            q.addArea(new SAPArea(1, 1, new[] { 1, 2, 3 })); q.LoadPatternManager.Add(new SAPLoadPattern(1, "P"));
            StructLoad[] ls = { new StructLoadNode(1, 2, -Vector3d.ZAxis, 2000 * Vector3d.ZAxis), new SAPLoadAreaUniform(1, 1, -1, 0, false, CARTAXIS.Z),
                new StructLoadBeamUDL(1, q.LoadPatternManager[1], 0, false, DIRECTION.Z, -2), new StructLoadBeamPoint(1, 1, 0, false, DIRECTION.YY, 1000, -5), new StructLoadBeamTemp(1, 1, 20, 0),
                new StructLoadAreaFace(1, 1, 1, AreaFace.Top), new SAPLoadWindPressure(1, 1, 0.8, true), new SAPLoadAreaToFrame(1, 1, -2, true, 0, false, CARTAXIS.Z),
                new StructLoadGravity("1", 1, -Vector3d.ZAxis), new StructLoadNodeDisplacement(1, 3, -5 * Vector3d.ZAxis, default), new StructLoadSettlement("s", 1, DIRECTION.Z, -10) };
            // Loads get ids 1 to 11 in array order before they are added.
            for (int i = 0; i < ls.Length; i++) { ls[i].cGUID = i + 1; q.LoadManager.Add(ls[i]); }
            // bakeToSAP sends the registry to the running program through ApiHandle.
            ggGHUtil.gModel.bakeToSAP(new StructureAnalysisModel.BakeOptions());
            cSapModel m = ggGHUtil.gModel.ApiHandle.SapModel;
            // Each comma-separated key splits on spaces into three parts. The first two go to
            // m.Row and the third indexes its result; the values are joined with "|" and compared
            // in key order.
            Assert.Equal("1|1|1|1|90|0 0 1|L|T|150|D|0 0 -5 0 0 0|0 0 -10 0 0 0|5 0 0 0 0 0|90 0 0", string.Join("|",
                "Area 1 S,Area 1 W,Area 1 UF,Area 1 G,Frame 1 Ang,Frame 1 OffI,Link 2 Prop,Tendon 4 Prop,Cable 3 Value,Point 2 C0.0,Point 3 Dsp0.2,Point 1 Dsp0.2,Point 1 K,Point 2 Ang"
                .Split(',').Select(k => k.Split(' ')).Select(k => m.Row(k[0], k[1])[k[2]])));
            // These edits, including a second point load on frame 1, are made in the program
            // before it is read into a fresh database.
            m.GroupDef.SetGroup(""); m.PointObj.SetGroupAssign("2", "");
            m.FrameObj.SetGroupAssign("1", ""); m.AreaObj.SetGroupAssign("1", "");
            m.FrameObj.SetLoadPoint("1", "P", 1, 11, 0.5, 3);
            q = Reg(11007);
            // readSAP brings back loads of five distinct types. The first node load keeps moment Z
            // 2000, the two beam point loads round to −5 and −3000, and the shell keeps material
            // C30.
            ggGHUtil.gModel.readSAP(StructObj.STATUS.ACTIVE);
            Assert.Equal(5, q.LoadManager.Select(l => l.GetType()).Distinct().Count());
            Assert.Equal(2000, ((StructLoadNode)q.LoadManager.First()).Moment.Z);
            Assert.Equal(new[] { -5.0, -3000 }, q.LoadManager.OfType<StructLoadBeamPoint>().Select(l => Math.Round(l.Value, 9)));
            Assert.Equal("C30", q.MaterialManager[q.Prop2DManager.First().MATERIALID].Name);
            Exit();
        }
    }
}
