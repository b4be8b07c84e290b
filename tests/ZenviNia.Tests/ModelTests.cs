/*
 * Tests the global database switching in ggGHUtil, and how the registry creates, merges, copies
 * and releases nodes, points and lines and bakes them into the active Rhino document.
 * changeDatabase reuses the existing model for a known id and adds a model for a new one, and
 * resetDatabase empties that model's registry in place. establishNode and establishPoint take a
 * ref start id for the free-id search and a tolerance within which an existing node is returned
 * instead of a new one. The release helpers delete an object only once nothing uses it. Baked
 * Rhino objects follow their element's Guid, so baking again replaces them and deleting one
 * removes the element too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.SAP;

namespace ZenviNia.Tests
{
    /// <summary>
    /// Defines the "model" collection that every test class here joins; xUnit runs tests in one
    /// collection one at a time, which these need because they share static ggGHUtil state.
    /// </summary>
    [CollectionDefinition("model")]
    public class ModelCollection { }

    [Collection("model")]
    public class ModelTests
    {
        /// <summary>
        /// Switches to the given database id, resets it and returns its registry, so each test
        /// starts empty.
        /// </summary>
        static StructRegistry Fresh(ulong id)
        {
            ggGHUtil.changeDatabase(id);
            ggGHUtil.resetDatabase();
            return ggGHUtil.gModel.ModelRegistry;
        }

        [Fact]
        public void DatabasesAreReusedClosedAndReset()
        {
            // Switching to 102 and back to 101 returns the same model object, and only the new id
            // 102 adds an entry to gModels.
            ggGHUtil.changeDatabase(101);
            StructureAnalysisModel first = ggGHUtil.gModel;
            int count = ggGHUtil.gModels.Count;
            ggGHUtil.changeDatabase(102);
            ggGHUtil.changeDatabase(101);
            Assert.Same(first, ggGHUtil.gModel);
            Assert.Equal(count + 1, ggGHUtil.gModels.Count);
            bool added;
            int lo = 1;
            // The node added here is gone after resetDatabase from the same registry object,
            // showing the reset clears the model in place rather than swapping it.
            first.ModelRegistry.establishNode(new Point3d(1, 2, 3), ref lo, 0.01, out added);
            ggGHUtil.resetDatabase();
            Assert.Equal(0, first.ModelRegistry.NodeManager.Count);
            // closeDatabase takes model 102 out of gModels.
            ggGHUtil.closeDatabase(102);
            Assert.DoesNotContain(ggGHUtil.gModels, m => m.DatabaseID == 102);
        }

        [Fact]
        public void UnitsCarryToNewDatabasesAndCadScale()
        {
            Fresh(108);
            // Units set through ggGHUtil carry into the next database created and set GGRhino's
            // CAD scale: 1000 for kN_mm_C and 1 for N_m_C.
            ggGHUtil.Units = StructureAnalysisModel.UNITS.kN_mm_C;
            ggGHUtil.changeDatabase(109);
            Assert.Equal(StructureAnalysisModel.UNITS.kN_mm_C, ggGHUtil.gModel.Units);
            Assert.Equal(1000, GGRhino.GGRhino.mScaleFromCAD, 9);
            ggGHUtil.Units = StructureAnalysisModel.UNITS.N_m_C;
            Assert.Equal(1, GGRhino.GGRhino.mScaleFromCAD, 9);
        }

        [Fact]
        public void LicenceChecksRefuse()
        {
            // Every call in this test is expected to refuse. The first four throw, the IFC round
            // trip returns false, and the area and file-to-IFC calls return null.
            StructRegistry r = Fresh(103);
            string log = "";
            var calls = new Action[] {
                () => ggGHUtil.allocateNode(Point3d.Origin, null, 1, 0.01, true),
                () => ggGHUtil.allocatePoint(Point3d.Origin, null, 1, 0.01),
                () => ggGHUtil.TransformNode(null, 1, Transform.Identity, 0.01),
                () => ggGHUtil.allocateAutoSelect("Auto", new List<StructPropSec>(), 0, "", SAPAutoSelect.Type.STEEL) };
            foreach (Action a in calls)
                Assert.Throws<Exception>(a);
            Assert.False(ggGHUtil.ConvertFromIFC(ggGHUtil.ExportToIFC(Ifc.ModelView.Ifc4DesignTransfer), true, null, ref log));
            // The polyline is a closed triangle that ends back at the origin.
            Assert.Null(ggGHUtil.allocateArea(null, new Polyline(new[] { Point3d.Origin, new Point3d(1, 0, 0), new Point3d(1, 1, 0), Point3d.Origin }), "", Vector3d.Unset, null, out _));
            Assert.Null(ggGHUtil.ModelToIFC("model.sdb"));
            // The four counts add up to zero, so no refused call left a node, point, section or
            // plate behind.
            Assert.Equal(0, r.NodeManager.Count + r.PointManager.Count + r.SectionManager.Count + r.PlateManager.Count);
        }

        [Fact]
        public void NodesMergeWithinToleranceAndTakeLowestFreeId()
        {
            StructRegistry r = Fresh(104);
            bool added;
            int lo = 1;
            // With tolerance 0.01, a second point 0.005 away returns the same node and sets added
            // to false.
            SAPNode a = r.establishNode(new Point3d(0, 0, 0), ref lo, 0.01, out added);
            Assert.True(added);
            lo = 1;
            Assert.Same(a, r.establishNode(new Point3d(0.005, 0, 0), ref lo, 0.01, out added));
            Assert.False(added);
            lo = 1;
            // A negative tolerance turns merging off, so a new node is made at the same spot and
            // lo comes back as 2.
            Assert.NotSame(a, r.establishNode(new Point3d(0.005, 0, 0), ref lo, -1, out added));
            Assert.Equal(2, lo);
            // Ids 1 and 2 are taken and 3 and 4 are free, yet a search starting at 5 yields 5;
            // this overload takes no tolerance.
            lo = 5;
            Assert.Equal(5, r.establishNode(new Point3d(9, 0, 0), ref lo, out added).cGUID);
            // Removing node 2 frees that id, so a search from 1 lands on 2, the lowest free one.
            r.NodeManager.Remove(2);
            lo = 1;
            Assert.Equal(2, r.establishNode(new Point3d(7, 0, 0), ref lo, 0.01, out added).cGUID);
            // RetrieveNode and Node both return the stored instance for an id, while duplicateNode
            // returns a separate object at the same point.
            Assert.Same(a, ggGHUtil.RetrieveNode(a.cGUID));
            Assert.Same(a, ggGHUtil.Node(a.cGUID));
            IStructNode copy = ggGHUtil.duplicateNode(a);
            Assert.NotSame(a, copy);
            Assert.Equal(a.Point, copy.Point);
        }

        [Fact]
        public void NodeAttributesLeaveTheNameClashToAllocateNode()
        {
            StructRegistry r = Fresh(110);
            int lo = 2;
            // Node m takes id 2 and the name "M".
            SAPNode m = r.establishNode(Point3d.Origin, ref lo, out bool added);
            m.Name = "M";
            lo = 1;
            // The node at id 1 receives the same name "M" through applyAttributes, yet getByName
            // still returns m.
            r.establishNode(new Point3d(1, 0, 0), ref lo, out added).applyAttributes(new StructNodeAttributes(System.Drawing.Color.Empty, null, 0, "M", 0, 1));
            Assert.Same(m, r.NodeManager.getByName("M"));
        }

        [Fact]
        public void NodeUsedByTwoLinesGoesWithTheSecond()
        {
            StructRegistry r = Fresh(105);
            bool added;
            int lo = 1;
            // mid is shared by both lines and each end node belongs to one line; use counts are
            // raised by hand, one per line that uses the node.
            SAPNode mid = r.establishNode(new Point3d(1, 0, 0), ref lo, out added);
            SAPNode[] ends = { r.establishNode(Point3d.Origin, ref lo, out added), r.establishNode(new Point3d(2, 0, 0), ref lo, out added) };
            for (int i = 0; i < 2; i++)
            {
                StructLine l = new StructLine(i + 1) { NodeIDs = new[] { mid.cGUID, ends[i].cGUID } };
                mid.UseCount++; ends[i].UseCount++;
                r.addLine(l);
            }
            // lineTo finds the line from mid to ends[0], and duplicateLine returns a different
            // object.
            Assert.Same(r.LineManager[1], mid.lineTo(ends[0].cGUID));
            Assert.NotSame(r.LineManager[1], ggGHUtil.duplicateLine(r.LineManager[1]));
            ggGHUtil.releaseCurve(1);
            Assert.Same(mid, r.NodeManager[mid.cGUID]);
            Assert.Null(r.NodeManager[ends[0].cGUID]);
            ggGHUtil.releaseCurve(2);
            Assert.Null(r.NodeManager[mid.cGUID]);
            // A node whose use count is 1 is still removed by releaseNode.
            SAPNode n = r.establishNode(new Point3d(5, 0, 0), ref lo, out added);
            n.UseCount = 1;
            ggGHUtil.releaseNode(n.cGUID);
            Assert.Null(r.NodeManager[n.cGUID]);
        }

        [Fact]
        public void PointsGoOnlyWhenUnused()
        {
            StructRegistry r = Fresh(106);
            bool added;
            int lo = 1;
            // duplicatePoint copies the location.
            StructNode p = r.establishPoint(new Point3d(1, 1, 1), ref lo, 0.01, out added);
            Assert.Equal(p.Point, ggGHUtil.duplicatePoint(p).Point);
            // While the point has a connected line, releasePoint leaves it in place; after the
            // list is cleared the same call removes it.
            p.ConnectedLines.Add(new StructLine(9));
            ggGHUtil.releasePoint(p.cGUID);
            Assert.Same(p, r.PointManager[p.cGUID]);
            p.ConnectedLines.Clear();
            ggGHUtil.releasePoint(p.cGUID);
            Assert.Null(r.PointManager[p.cGUID]);
        }

        [Fact]
        public void BakedObjectsAreReplacedAndDeletedWithTheirElements()
        {
            StructRegistry r = Fresh(107);
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            bool added;
            int lo = 1;
            // Builds three nodes, a cable from node 1 to node 2, a triangular area, a line from
            // node 1 to node 3 and a separate point, then bakes each into the active document and
            // checks the baked geometry.
            SAPNode[] n = { r.establishNode(new Point3d(2, 0, 0), ref lo, out added), r.establishNode(new Point3d(2, 3, 0), ref lo, out added), r.establishNode(new Point3d(0, 3, 0), ref lo, out added) };
            SAPFrame cable = new SAPCable(1, 1, 2, default(SAPCableType), 1, 0, 0, 0, false, false);
            r.addFrame(cable);
            SAPArea area = new SAPArea(1, 0, new[] { 1, 2, 3 });
            r.addArea(area);
            StructLine line = new StructLine(1) { NodeIDs = new[] { 1, 3 } };
            r.addLine(line);
            int lo2 = 1;
            StructNode point = r.establishPoint(new Point3d(5, 5, 5), ref lo2, 0, out added);
            Guid[] g = { ggGHUtil.bakeNode(doc, n[0]), ggGHUtil.bakeElement(doc, cable), ggGHUtil.bakeFE(doc, area), ggGHUtil.bakeLine(doc, line), ggGHUtil.bakePoint(doc, point) };
            // Called without a document, bakeArea returns the area's own Guid.
            Assert.Equal(area.Guid, ggGHUtil.bakeArea(area));
            int count = doc.Objects.Count;
            Assert.Equal(new Point3d(2, 0, 0), ((Point)doc.Objects.FindId(n[0].Guid).Geometry).Location);
            Assert.Equal(new Point3d(2, 3, 0), ((Curve)doc.Objects.FindId(g[1]).Geometry).PointAtEnd);
            Assert.Equal(3, ((Mesh)doc.Objects.FindId(g[2]).Geometry).Vertices.Count);
            Assert.Equal(new Point3d(0, 3, 0), ((Curve)doc.Objects.FindId(g[3]).Geometry).PointAtEnd);
            Assert.Equal(new Point3d(5, 5, 5), ((Point)doc.Objects.FindId(g[4]).Geometry).Location);
            // The baked cable sits on the layer named StructureModel.LayerName.
            int layer = doc.Objects.FindId(g[1]).Attributes.LayerIndex;
            Assert.Equal(StructureModel.LayerName, doc.Layers.FindIndex(layer).Name);
            // Baking the cable and node a second time leaves the object count unchanged, so baking
            // again replaces the earlier objects.
            ggGHUtil.bakeElement(doc, cable);
            ggGHUtil.bakeNode(doc, n[0]);
            Assert.Equal(count, doc.Objects.Count);
            // Deleting by Guid removes both the registry element and its Rhino object, so two
            // objects go and frame 1 and node 3 read null.
            ggGHUtil.deleteRhinoStructureElement(doc, cable.Guid);
            ggGHUtil.deleteRhinoStructureElement(doc, n[2].Guid);
            Assert.Null(r.FrameManager[1]);
            Assert.Null(r.NodeManager[3]);
            Assert.Equal(count - 2, doc.Objects.Count);

            // A frame from another model brings its section along.
            StructRegistry other = Fresh(117);
            // Model 117 holds section 4 "Beam" and a frame that uses it; model 107 does not have
            // that section.
            other.SectionManager.Add(new SAPSect(4, "Beam", null));
            SAPFrame beam = new SAPFrame(2, 4, 1, 2);
            other.addFrame(beam);
            // Back on model 107, baking the frame from model 117 copies section 4 into 107's
            // section manager.
            ggGHUtil.changeDatabase(107);
            ggGHUtil.bakeElement(doc, beam);
            Assert.Equal("Beam", r.SectionManager[4]?.Name);
        }
    }
}
