/*
 * xUnit tests for the ggGHUtil helpers that allocate and release load patterns, analysis cases,
 * case combinations and element loads in a freshly reset model registry. Each test points the
 * shared ggGHUtil.gModel at its own database id and clears it. The tests then check three things:
 * new objects take the lowest free id, releasing an object empties its slot so the id is used
 * again, and list-based load calls create one load per listed element. The tests change static
 * ggGHUtil state, so they join the "model" collection and xUnit runs them one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Tests
{
    /// <summary>
    /// Joins the shared "model" collection so these tests never run alongside other tests that
    /// switch the global database.
    /// </summary>
    [Collection("model")]
    public class LoadTests
    {
        /// <summary>
        /// Switches ggGHUtil to the given database id and resets it, so the test starts from an
        /// empty registry whatever earlier tests left behind, then returns that model's registry.
        /// </summary>
        static StructRegistry Fresh(ulong id)
        {
            ggGHUtil.changeDatabase(id);
            ggGHUtil.resetDatabase();
            return ggGHUtil.gModel.ModelRegistry;
        }

        /// <summary>
        /// Builds an element list named "L" with id 0 over the given ids; updateDef is called
        /// before the list is handed to the load allocators below.
        /// </summary>
        static StructList Ids(params int[] ids)
        {
            StructList l = new StructList(0, "L", StructListType.ELEMENT, ids.ToList());
            l.updateDef();
            return l;
        }

        [Fact]
        public void PatternsCasesAndCombinationsTakeLowestFreeIdsAndRelease()
        {
            StructRegistry r = Fresh(801);
            r.LoadPatternManager.Add(new SAPLoadPattern(1, "DEAD"));
            r.LoadPatternManager.Add(new SAPLoadPattern(2, "LIVE"));
            // Releasing pattern 1 empties its slot, and generateNewGuid(1) then hands back 1, the
            // lowest free id again.
            ggGHUtil.releaseLoadCase(1);
            Assert.Null(r.LoadPatternManager[1]);
            Assert.Equal(1, r.LoadPatternManager.generateNewGuid(1));

            // c1 applies pattern 2 with factor 1.5, while c2 has no patterns or factors; both
            // carry explicit ids 1 and 2.
            SAPLoadCase c1 = new SAPLoadCaseStatic("C1", new List<SAPLoadPattern> { r.LoadPatternManager[2] }, new List<double> { 1.5 }) { cGUID = 1 };
            SAPLoadCase c2 = new SAPLoadCaseStatic("C2", null, null) { cGUID = 2 };
            r.LoadCaseManager.Add(c1);
            r.LoadCaseManager.Add(c2);
            var cases = new List<StructAnalysisCase> { c1, c2 };
            // Both combinations ask for id 0, so allocation picks the lowest free ids: A gets 1
            // and B gets 2. B stores its cases by id (1, 2) and nests A by id with factor 2.
            StructLoadCaseCombination a = ggGHUtil.allocateCaseCombination(0, "A", StructLoadCaseCombination.Type.Envelope, cases, new List<double> { 1.2, 1.6 }, null, null, "n");
            StructLoadCaseCombination b = ggGHUtil.allocateCaseCombination(0, "B", StructLoadCaseCombination.Type.SRSS, cases, new List<double> { 1, 1 }, new List<StructLoadCaseCombination> { a }, new List<double> { 2 }, "");
            Assert.Equal(1, a.cGUID);
            Assert.Equal(2, b.cGUID);
            Assert.Equal(new[] { 1, 2 }, b.mSAPLoadCases);
            Assert.Equal(new[] { 1 }, b.mSAPLoadCasesCombinations);
            // Once A is released, a request starting at 0 reuses id 1. A request starting at 2
            // skips 2, still held by B, and lands on 3.
            ggGHUtil.releaseCaseCombination(1);
            Assert.Null(r.LoadCaseCombinationManager[1]);
            Assert.Equal(1, ggGHUtil.allocateCaseCombination(0, "C", default(StructLoadCaseCombination.Type), null, null, null, null, "").cGUID);
            Assert.Equal(3, ggGHUtil.allocateCaseCombination(2, "D", default(StructLoadCaseCombination.Type), null, null, null, null, "").cGUID);

            // Releasing case 1 leaves case 2 in place as the same instance.
            ggGHUtil.releaseAnalysisCase(1);
            Assert.Null(r.LoadCaseManager[1]);
            Assert.Same(c2, r.LoadCaseManager[2]);
        }

        [Fact]
        public void LoadCallsAddOneLoadPerElementWithOwnIdsAndClearLoadsRemovesThem()
        {
            StructRegistry r = Fresh(802);
            SAPLoadPattern lc = new SAPLoadPattern(3, "DEAD");
            r.LoadPatternManager.Add(lc);
            // The gravity load on "ALL" takes id 1. The list-based calls then add one load per
            // element, 3 + 2 + 1, in list order, so ids run 1 to 7 and every load belongs to
            // pattern 3.
            StructLoad g = ggGHUtil.allocateLoadGravity("ALL", lc, new Vector3d(0, 0, -1));
            List<StructLoad> faces = ggGHUtil.allocateLoad2dFace(Ids(4, 5, 6), lc, AreaFace.Top, 2.5);
            List<StructLoad> uni = ggGHUtil.allocateLoadAreaUniform(Ids(7, 8), lc, AxisReference.GLOBAL, false, CARTAXIS.Z, -1);
            List<StructLoad> wind = ggGHUtil.allocateLoadWindPressure(Ids(9), lc, true, 0.8);

            List<StructLoad> all = new[] { g }.Concat(faces).Concat(uni).Concat(wind).ToList();
            Assert.Equal(Enumerable.Range(1, 7), all.Select(l => l.cGUID));
            Assert.Equal(7, r.LoadManager.Count);
            Assert.All(all, l => Assert.Equal(3, l.LoadCase));
            Assert.Equal(new[] { 4, 5, 6 }, faces.Select(l => l.Target));
            Assert.Equal(AreaFace.Top, ((StructLoadAreaFace)faces[0]).Face);
            Assert.Equal(CARTAXIS.Z, ((SAPLoadAreaUniform)uni[1]).Direction);
            Assert.Equal(9, wind[0].Target);

            // Loads 2 and 5 are removed, and id 99, which has no load, is passed over without
            // error, so 7 − 2 = 5 loads remain.
            ggGHUtil.clearLoads(new List<int> { 2, 5, 99 });
            Assert.Equal(5, r.LoadManager.Count);
            Assert.Null(r.LoadManager[2]);
            Assert.Null(r.LoadManager[5]);
            // The single-area overload targets the area's own id 11 and takes freed id 2, the
            // lowest free one.
            StructLoad f = ggGHUtil.allocateLoad2dFace(new SAPArea(11, 1, new[] { 1, 2, 3 }), lc, AreaFace.Bottom, 1);
            Assert.Equal(2, f.cGUID);
            Assert.Equal(11, f.Target);
        }
    }
}
