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

namespace ZenviNia.Tests
{
    [Collection("model")]
    public class SolveTests
    {
        class AddPoint : ModifyModel
        {
            public override bool Apply(cSapModel m, ref string msg) { string p = ""; msg = "added X"; return m.PointObj.AddCartesian(9, 9, 9, ref p, "X") == 0; }
        }
        static string Temp(string n) { string p = Path.Combine(Path.GetTempPath(), n); File.Delete(p); return p; }
        static string Rows(List<object> l) => string.Join(",", l.Cast<ResultRow>().Select(r => r.Object + " " + r.Case + " " + string.Join(" ", r.Names)));
        static cSapModel Running => new Helper().GetObject("CSI.SAP2000.API.SapObject").SapModel;

        // Two nodes, one steel frame, cases DL and LL (one pattern each) and combination ULS = 1.35 DL.
        static StructRegistry Model(ulong id)
        {
            ggGHUtil.changeDatabase(id);
            ggGHUtil.resetDatabase();
            StructRegistry q = ggGHUtil.gModel.cqk;
            int lo = 1;
            SAPNode a = q.cto(new Point3d(0, 0, 0), ref lo, 0.001, out _), b = q.cto(new Point3d(4, 0, 0), ref lo, 0.001, out _);
            a.cnk = new[] { true, true, true, true, true, true };
            ggGHUtil.allocateMaterial(new StructMaterial(0, "S355"));
            q.crr.Add(new SAPSect(1, "I200", q.csj[1]) { dqm = StructBaseProperties.Parse("P:I 0.2 0.1 0.0085 0.0056"), dqt = true });
            q.cua(new SAPFrame(1, 1, a.cxb, b.cxb));
            foreach (int i in new[] { 1, 2 })
            {
                q.cso.Add(new SAPLoadPattern(i, i == 1 ? "Dead" : "Live", 2 - i));
                q.csr.Add(new SAPLoadCaseStatic(i == 1 ? "DL" : "LL", new List<SAPLoadPattern> { q.cso[i] }, new List<double> { 1 }) { cxb = i });
            }
            q.csq.Add(new StructLoadCaseCombination(1, "ULS", StructLoadCaseCombination.Type.LinearAdditive, new List<StructAnalysisCase> { q.csr[1] }, new List<double> { 1.35 }, null, null, ""));
            return q;
        }

        [Fact]
        public void SolveAndQueryGiveARowPerObjectAndCase()
        {
            StructRegistry q = Model(12001);
            string log = "";
            var opts = new StructureAnalysisModel.SolveOptions { ccy = { q.csr[1] } };
            var ex = new List<ResultsExtract> { ggGHUtil.createResultNodeDisp(new List<int> { 1, 2 }, 1, false),
                ggGHUtil.createResultForce1d(new List<int> { 1 }, 1, true, false, false, false, false, true, Results1DOption.Stations, true) };
            var res = new List<List<object>>();
            Assert.True(ggGHUtil.solve(new Bake { DocumentPath = Temp("solve.sdb") }, true, opts, ex, res, ref log));
            string disp = "1 DL U1 U2 U3 R1 R2 R3,2 DL U1 U2 U3 R1 R2 R3";
            Assert.Equal(new[] { disp, "1 ULS P M3" }, res.Select(Rows));
            Assert.Equal(0.0, ((ResultRow)res[0][1]).Values.Sum());

            var again = new List<List<object>> { new List<object>(), new List<object>() };
            Assert.True(ggGHUtil.query(ex, again, ref log));
            Assert.Equal(new[] { disp, "1 ULS P M3" }, again.Select(Rows));
            Assert.Equal("", log);

            // LL was not among the cases run, node 9 and case "none" do not exist: no rows, and the log says why.
            ex = new List<ResultsExtract> { ggGHUtil.createResultNodeDisp(new List<int> { 1 }, 2, false), ggGHUtil.createResultNodeDisp(new List<int> { 9 }, 1, false),
                ggGHUtil.createResultNodeReactionF(new List<int> { 1 }, "none", false) };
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
            var inputs = new SAPDesignCode.SAPDesignInputs { StrengthCombinations = { q.csq[1] } };
            var opts = new StructureAnalysisModel.SolveOptions();
            var res = new List<List<object>>();
            var resD = new List<List<object>>();
            Assert.True(ggGHUtil.Design(Temp("design.sdb"), true, true, opts, new List<ResultsExtract> { ggGHUtil.createResultNodeDisp(new List<int> { 2 }, 1, false) }, res,
                new List<ResultsExtract> { ggGHUtil.createResultSteelUtilisationSummary(new List<int> { 1 }) }, resD, new SAPDesignCode("AISC 360-16"), inputs, ref log));
            Assert.Equal(new[] { "DL" }, opts.ccy.Select(c => c.cxd));
            Assert.Equal("2 DL U1 U2 U3 R1 R2 R3", Rows(res[0]));
            Assert.Equal("1  Ratio", Rows(resD[0]));

            var failed = new List<string>();
            var notChecked = new List<string>();
            var designed = new List<IStructBeam>();
            var task = new StructDesign(new SAPDesignCode("ACI 318-19", true), inputs, new List<IStructBeam> { q.crx[1], new SAPFrame(5, 1, 1, 2) });
            Assert.True(ggGHUtil.Design(new Bake { DocumentPath = Temp("design2.sdb") }, true, opts, new List<ResultsExtract>(), res, ref log, new List<StructDesign> { task }, failed, notChecked, designed));
            Assert.Equal(new object[] { q.crx[1] }, designed);
            Assert.Equal(new[] { "5" }, notChecked);
            Assert.Empty(failed);
        }

        [Fact]
        public void ModificationsApplyToTheOpenModelAndSave()
        {
            StructRegistry q = Model(12003);
            string log = "", saved = Temp("modified.sdb"), template = Temp("template.sdb");
            var mods = new List<ModifyModel> { new AddPoint() };
            ggGHUtil.solve(new Bake { DocumentPath = template }, true, new StructureAnalysisModel.SolveOptions(), null, null, ref log);
            Assert.True(ggGHUtil.modifyDesignModel(new List<ModifyModel>(), "", false, ref log));
            Assert.True(Running.GetModelIsLocked());
            Assert.True(ggGHUtil.modifyModel(mods, saved, true, ref log));
            Assert.False(Running.GetModelIsLocked());
            Assert.Contains("added X", log);
            Assert.Contains("\tX\t", File.ReadAllText(saved));

            Assert.False(ggGHUtil.modifyBake(mods, Temp("missing.sdb"), saved, true, ref log));
            Assert.True(ggGHUtil.modifyBake(mods, template, Temp("baked.sdb"), true, ref log));
            Assert.Contains("\tX\t", File.ReadAllText(Path.Combine(Path.GetTempPath(), "baked.sdb")));
            var res = new List<List<object>>();
            Assert.True(ggGHUtil.modifySolve(mods, template, "", new StructureAnalysisModel.SolveOptions(), new List<ResultsExtract> { ggGHUtil.createResultNodeDisp(new List<int> { 1 }, 2, false) }, res, ref log));
            Assert.Equal("1 LL U1 U2 U3 R1 R2 R3", Rows(res[0]));
        }
    }
}
