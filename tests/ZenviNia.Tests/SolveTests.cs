/*
 * Tests solving, result queries, design and model modification through the running analysis
 * program. Model resets a database and adds one frame between two nodes, patterns P1 and P2 with
 * static cases DL and LL, and a linear-additive ULS combination of DL at 1.35. Result requests
 * from ggGHUtil.createResult* are filled into a list of row lists, one per request. Rows flattens
 * one list to "object case column-names" strings for comparison. Problems go into the ref log
 * string rather than being thrown.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CSiAPIv1;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.Design;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructLoads;
using Bake = ZenviNia.Structure.StructureAnalysisModel.BakeOptions;
using Opts = ZenviNia.Structure.StructureAnalysisModel.SolveOptions;
using Ex = System.Collections.Generic.List<ZenviNia.Structure.Results.ResultsExtract>;
using Res = System.Collections.Generic.List<System.Collections.Generic.List<object>>;

namespace ZenviNia.Tests
{
    [Collection("model")]
    public class SolveTests
    {
        /// <summary>
        /// A modification that adds point "X" at (9, 9, 9), writes "added X" to the message and
        /// reports success when the API call returns 0.
        /// </summary>
        class AddPoint : ModifyModel { public override bool Apply(cSapModel m, ref string msg) { string p = ""; msg = "added X"; return m.PointObj.AddCartesian(9, 9, 9, ref p, "X") == 0; } }
        static List<int> I(params int[] a) => a.ToList();
        static string Temp(string n) { string p = Path.Combine(Path.GetTempPath(), n); File.Delete(p); return p; }
        /// <summary>
        /// Joins each ResultRow as its object, case and column names separated by spaces, with rows
        /// separated by commas.
        /// </summary>
        static string Rows(List<object> l) => string.Join(",", l.Cast<ResultRow>().Select(r => r.Object + " " + r.Case + " " + string.Join(" ", r.Names)));
        /// <summary>
        /// Reads whether the program's current model is locked.
        /// </summary>
        static bool Locked => ggGHUtil.gModel.ApiHandle.SapModel.GetModelIsLocked();

        static StructRegistry Model(ulong id)
        {
            ggGHUtil.changeDatabase(id);
            ggGHUtil.resetDatabase();
            StructRegistry q = ggGHUtil.gModel.ModelRegistry;
            int lo = 1;
            SAPNode a = q.establishNode(new Point3d(0, 0, 0), ref lo, 0.001, out _), b = q.establishNode(new Point3d(4, 0, 0), ref lo, 0.001, out _);
            q.addFrame(new SAPFrame(1, 1, a.cGUID, b.cGUID));
            for (int i = 1; i < 3; i++)
            {
                // The third argument is 2 − i, so P1 gets 1 and P2 gets 0.
                q.LoadPatternManager.Add(new SAPLoadPattern(i, "P" + i, 2 - i));
                q.LoadCaseManager.Add(new SAPLoadCaseStatic(i == 1 ? "DL" : "LL", new List<SAPLoadPattern> { q.LoadPatternManager[i] }, new List<double> { 1 }) { cGUID = i });
            }
            q.LoadCaseCombinationManager.Add(new StructLoadCaseCombination(1, "ULS", StructLoadCaseCombination.Type.LinearAdditive, new List<StructAnalysisCase> { q.LoadCaseManager[1] }, new List<double> { 1.35 }, null, null, ""));
            return q;
        }

        [Fact]
        public void SolveAndQueryGiveARowPerObjectAndCase()
        {
            StructRegistry q = Model(12001);
            string log = "";
            // Only DL is run. Node displacements give a row per node for DL, and the force request
            // on frame 1 gives one ULS row with columns P and M3.
            var want = new[] { "1 DL U1 U2 U3 R1 R2 R3,2 DL U1 U2 U3 R1 R2 R3", "1 ULS P M3" };
            Ex ex = new() { ggGHUtil.createResultNodeDisp(I(1, 2), 1, false), ggGHUtil.createResultForce1d(I(1), 1, true, false, false, false, false, true, Results1DOption.Stations, true) };
            Res res = new(), again = new();
            Assert.True(ggGHUtil.solve(new Bake { DocumentPath = Temp("solve.sdb") }, true, new Opts { Cases = { q.LoadCaseManager[1] } }, ex, res, ref log));
            Assert.Equal(want, res.Select(Rows));
            // query reads the same requests again from the solved model, giving identical rows and
            // an empty log.
            ggGHUtil.query(ex, again, ref log);
            Assert.Equal(want, again.Select(Rows));
            Assert.Equal("", log);

            // LL did not run; no node 9, no case "none".
            ex = new() { ggGHUtil.createResultNodeDisp(I(1), 2, false), ggGHUtil.createResultNodeDisp(I(9), 1, false), ggGHUtil.createResultNodeReactionF(I(1), "none", false) };
            ggGHUtil.query(ex, res, ref log);
            Assert.All(res, r => Assert.Empty(r));
            Assert.Contains("no object 9", log);
            Assert.Contains("no result case none", log);
        }

        [Fact]
        public void DesignSortsMembersAndFillsResults()
        {
            StructRegistry q = Model(12002);
            string log = "";
            // opts starts with no cases; after Design it holds DL, the case behind the ULS
            // strength combination.
            var inputs = new SAPDesignCode.SAPDesignInputs { StrengthCombinations = { q.LoadCaseCombinationManager[1] } };
            Opts opts = new();
            Res res = new(), resD = new();
            Assert.True(ggGHUtil.Design(Temp("design.sdb"), true, true, opts, new Ex { ggGHUtil.createResultNodeDisp(I(2), 1, false) }, res,
                new Ex { ggGHUtil.createResultSteelUtilisationSummary(I(1)) }, resD, new SAPDesignCode("AISC 360-16"), inputs, ref log));
            Assert.Equal(new[] { "DL" }, opts.Cases.Select(c => c.Name));
            Assert.Equal("2 DL U1 U2 U3 R1 R2 R3", Rows(res[0]));
            // The utilisation summary for frame 1 has an empty case and a single Ratio column.
            Assert.Equal("1  Ratio", Rows(resD[0]));

            List<string> failed = new(), notChecked = new();
            List<IStructBeam> designed = new();
            // The task covers frame 1 and a frame 5 that is not in the registry. Only frame 1 is
            // designed, "5" is listed as not checked, and nothing fails.
            var task = new StructDesign(new SAPDesignCode("ACI 318-19", true), inputs, new List<IStructBeam> { q.FrameManager[1], new SAPFrame(5, 1, 1, 2) });
            res = new();
            Assert.True(ggGHUtil.Design(new Bake { DocumentPath = Temp("design2.sdb") }, true, opts, new Ex { ggGHUtil.createResultNodeDisp(I(2), 1, false) }, res, ref log, new List<StructDesign> { task }, failed, notChecked, designed));
            Assert.Equal("2 DL U1 U2 U3 R1 R2 R3", Rows(res.Single()));
            Assert.Equal(new object[] { q.FrameManager[1] }, designed);
            Assert.Equal(new[] { "5" }, notChecked);
            Assert.Empty(failed);
        }

        [Fact]
        public void ModificationsApplyToTheOpenModelAndSave()
        {
            Model(12003);
            string log = "", saved = Temp("modified.sdb"), template = Temp("template.sdb"), baked = Temp("baked.sdb");
            var mods = new List<ModifyModel> { new AddPoint() };
            // Solving writes the template file, and after an empty design modification the model
            // is locked.
            ggGHUtil.solve(new Bake { DocumentPath = template }, true, new Opts(), null, null, ref log);
            ggGHUtil.modifyDesignModel(new(), "", false, ref log);
            Assert.True(Locked);
            // modifyModel applies AddPoint, unlocks the model and saves it; the saved text holds X
            // between tabs.
            ggGHUtil.modifyModel(mods, saved, true, ref log);
            Assert.False(Locked);
            Assert.Contains("added X", log);
            Assert.Contains("\tX\t", File.ReadAllText(saved));

            // With a missing template file, modifyBake and modifySolve return false.
            Assert.False(ggGHUtil.modifyBake(mods, Temp("missing.sdb"), saved, true, ref log));
            Assert.False(ggGHUtil.modifySolve(mods, Temp("missing.sdb"), "", new Opts(), null, null, ref log));
            // With the real template, modifyBake writes a file containing X, and modifySolve
            // applies the change, solves and returns LL displacements for node 1.
            Assert.True(ggGHUtil.modifyBake(mods, template, baked, true, ref log));
            Assert.Contains("\tX\t", File.ReadAllText(baked));
            Res res = new();
            Assert.True(ggGHUtil.modifySolve(mods, template, "", new Opts(), new Ex { ggGHUtil.createResultNodeDisp(I(1), 2, false) }, res, ref log));
            Assert.Equal("1 LL U1 U2 U3 R1 R2 R3", Rows(res[0]));
        }
    }
}
