/*
 * Checks the list, group, grid-line, response-function, section-cut and release helpers on a
 * freshly reset registry. List definitions are strings mixing ids, "a to b" ranges and names of
 * other lists, quoted when they contain spaces. expandIDs resolves these names against the
 * ListManager, keeping the order written and listing each id once. GetListElements then turns ids
 * or group members into the objects that exist.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructLists;

namespace ZenviNia.Tests
{
    [Collection("model")]
    public class ListTests
    {
        static StructRegistry Reg(ulong id)
        {
            ggGHUtil.changeDatabase(id);
            ggGHUtil.resetDatabase();
            return ggGHUtil.gModel.ModelRegistry;
        }

        [Fact]
        public void ListExpandsRangesAndReferences()
        {
            StructRegistry q = Reg(7002);
            // Built from explicit ids. updateDef writes a Def string that expands to the same ids
            // as "1 2 5 to 7".
            var ids = new StructList(1, "A", StructListType.NODE, new List<int> { 1, 2, 5, 6, 7 });
            ids.updateDef();
            q.ListManager.Add(new StructList(1, "Base list", StructListType.NODE, "1 2 5 to 7"));
            // "Base list" is quoted because it contains a space, and commas separate ids like
            // spaces do. The range 12 to 10 still expands upward to 10, 11, 12, after 1 2 5 6 7 9
            // 3.
            q.ListManager.Add(new StructList(2, "B", StructListType.NODE, "\"Base list\" 9, 3 12 to 10"));
            Assert.Equal(new[] { 1, 2, 5, 6, 7 }, q.ListManager[1].expandIDs(q.ListManager));
            Assert.Equal(new[] { 1, 2, 5, 6, 7, 9, 3, 10, 11, 12 }, q.ListManager[2].expandIDs(q.ListManager));
            Assert.Equal(q.ListManager[1].expandIDs(q.ListManager), new StructList(3, "", StructListType.NODE, ids.Def).expandIDs(q.ListManager));
        }

        [Fact]
        public void SelfReferencingListsDoNotLoop()
        {
            StructRegistry q = Reg(7003);
            // C names itself and D, and D names C. Expanding C skips C, adds 4, then D's 8, and
            // skips C again, giving 4, 8. Expanding D gives 8, then 4 from C.
            q.ListManager.Add(new StructList(1, "C", StructListType.NODE, "C 4 D"));
            q.ListManager.Add(new StructList(2, "D", StructListType.NODE, "8 C"));
            Assert.Equal(new[] { 4, 8 }, q.ListManager[1].expandIDs(q.ListManager));
            Assert.Equal(new[] { 8, 4 }, q.ListManager[2].expandIDs(q.ListManager));
        }

        [Fact]
        public void GetListElementsGivesObjectsByTypeAndGroupChildren()
        {
            StructRegistry q = Reg(7004);
            int lo = 1;
            SAPNode n1 = q.establishNode(new Point3d(0, 0, 0), ref lo, 0.001, out bool b);
            SAPNode n2 = q.establishNode(new Point3d(1, 0, 0), ref lo, 0.001, out b);
            // The range covers ids 1 to 3, but only nodes 1 and 2 exist, so only those two objects
            // come back.
            q.ListManager.Add(new StructList(1, "N", StructListType.NODE, "1 to 3"));
            q.ListManager.Add(new SAPGroup(2, "G", new List<StructObj> { n2 }));
            // A list that names group G expands to the group's members.
            q.ListManager.Add(new StructList(3, "R", StructListType.NODE, "G"));
            Assert.Equal(new StructObj[] { n1, n2 }, ggGHUtil.GetListElements(1));
            Assert.Equal(new StructObj[] { n2 }, ggGHUtil.GetListElements(2));
            Assert.Equal(new StructObj[] { n2 }, ggGHUtil.GetListElements(3));
            ggGHUtil.bakeList(1);
            // Baking leaves the list's definition string unchanged.
            Assert.Equal("1 to 3", q.ListManager[1].Def);
        }

        [Fact]
        public void GridLinesComeBackPerAxis()
        {
            StructRegistry q = Reg(7005);
            Curve c = new LineCurve(new Point3d(0, 0, 0), new Point3d(0, 5, 0));
            // retrieveGridLines groups by the third argument: a and b share 1, and x has 2. Each
            // group comes back in allocation order.
            var a = ggGHUtil.allocateGridLine(1, "A", 1, SAPGridLine.GRIDLINETYPE.General, 0, c);
            var b = ggGHUtil.allocateGridLine(1, "B", 1, SAPGridLine.GRIDLINETYPE.X, 4, c);
            var x = ggGHUtil.allocateGridLine(1, "1", 2, SAPGridLine.GRIDLINETYPE.Y, 2, c);
            Assert.Equal(new[] { a, b }, ggGHUtil.retrieveGridLines(1));
            Assert.Equal(new[] { x }, ggGHUtil.retrieveGridLines(2));
            ggGHUtil.releaseGridLine(b.cGUID);
            Assert.Equal(new[] { a }, ggGHUtil.retrieveGridLines(1));
        }

        [Fact]
        public void ResponseFunctionAndSectionCutGetIds()
        {
            StructRegistry q = Reg(7006);
            int id = ggGHUtil.allocateResponseFunction(new ResponseSpectra());
            // A new response function is named "RespSpec" followed by its id.
            Assert.Equal("RespSpec" + id, q.ResponseSpectraManager[id].Name);
            ggGHUtil.releaseResponseFunction(id);
            Assert.Null(q.ResponseSpectraManager[id]);

            var s1 = ggGHUtil.allocateSectionCut("s1", "g", null, Plane.WorldXY, Vector3d.Unset);
            var s2 = ggGHUtil.allocateSectionCut("s2", "g", null, Plane.WorldXY, new Vector3d(0, 1, 1));
            Assert.NotEqual(s1.cGUID, s2.cGUID);
            // An unset direction gives world X as the cut's X axis.
            Assert.Equal(new Vector3d(1, 0, 0), s1.Axis.XAxis);
            // The direction (0,1,1) gives X axis (0,1,0) while Z stays world Z, as if projected
            // onto the XY plane.
            Assert.True(s2.Axis.XAxis.EpsilonEquals(new Vector3d(0, 1, 0), 1e-9) && s2.Axis.ZAxis.EpsilonEquals(Vector3d.ZAxis, 1e-9));
            ggGHUtil.releaseSectionCut(s1.cGUID);
            Assert.Null(q.SectionCutManager[s1.cGUID]);
        }

        [Fact]
        public void ReleasesRemove()
        {
            StructRegistry q = Reg(7007);
            // Adds one axis, stage and list and two constraints straight to their managers.
            q.AxisManager.Add(new StructAxis(1, "x", STRUCTAXISTYPE.CART, Plane.WorldXY));
            q.StageManager.Add(new StructStage { cGUID = 1 });
            q.ListManager.Add(new StructList(1, "L", StructListType.NODE, "1"));
            q.ConstraintManager.Add(new StructConstraint("c", null) { cGUID = 1 });
            q.ConstraintManager.Add(new StructConstraint("d", null) { cGUID = 2 });
            int ms = ggGHUtil.allocateMassSource(new SAPMassSource(), true);
            // Passing true marks the mass source EXTERNAL.
            Assert.Equal(StructObj.STATUS.EXTERNAL, q.MassSourceManager[ms].Status);
            ggGHUtil.releaseAxis(1);
            ggGHUtil.releaseStage(1);
            ggGHUtil.releaseList(1);
            ggGHUtil.releaseConstraint(new List<int> { 1, 2 });
            ggGHUtil.releaseMassSource(ms);
            // After each release every manager is empty. releaseConstraint removes both ids from
            // one list.
            Assert.Equal(0, q.AxisManager.Count + q.StageManager.Count + q.ListManager.Count + q.ConstraintManager.Count + q.MassSourceManager.Count);
        }
    }
}
