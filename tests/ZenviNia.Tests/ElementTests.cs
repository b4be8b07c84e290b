/*
 * Builds small structural models in the shared global model and checks how cables, frames, areas
 * and solids are created, oriented, copied and released. Each test first switches to its own
 * database id and resets it, so node and element ids start from an empty registry. The tests then
 * check node bookkeeping: a node is removed only when no remaining element uses it. The "model"
 * collection keeps xUnit from running these tests in parallel with the other classes that use the
 * same static ggGHUtil model.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.SAP;

namespace ZenviNia.Tests
{
    [Collection("model")]
    public class ElementTests
    {
        /// <summary>
        /// Switches to database id, resets it, and then establishes one node per point in the order
        /// given. The tests rely on the first point becoming node 1, the second node 2, and so on.
        /// </summary>
        static StructRegistry Reg(ulong id, params Point3d[] pts)
        {
            ggGHUtil.changeDatabase(id);
            ggGHUtil.resetDatabase();
            StructRegistry q = ggGHUtil.gModel.ModelRegistry;
            int lo = 1;
            foreach (Point3d p in pts)
                q.establishNode(p, ref lo, -1, out bool _);
            return q;
        }

        /// <summary>
        /// Creates a frame with property id 0 between two existing node ids and adds it straight to
        /// the registry, so OrientationPlane and the release helpers can find it by id.
        /// </summary>
        static SAPFrame Frame(StructRegistry q, int id, int n1, int n2)
        {
            var f = new SAPFrame(id, 0, n1, n2);
            q.addFrame(f);
            return f;
        }

        /// <summary>
        /// An unset point, passed where the cable allocator takes optional points.
        /// </summary>
        static readonly Point3d U = Point3d.Unset;
        static Point3d P(double x, double y, double z) => new Point3d(x, y, z);
        /// <summary>
        /// Compares two vectors component-wise within 1e-9 and puts both values in the failure
        /// message.
        /// </summary>
        static void Near(Vector3d a, Vector3d b) => Assert.True(a.EpsilonEquals(b, 1e-9), a + " / " + b);

        [Fact]
        public void CableBetweenNodes()
        {
            StructRegistry q = Reg(4101, P(0, 0, 0), P(2, 0, 0), P(2, 0, 3));
            SAPSect s = new SAPSect(5, "C", null);
            q.SectionManager.Add(s);
            // Only the two node ids vary between calls; the section and every other cable setting
            // stay fixed.
            Func<int, int, IStructBeam> cable = (a, b) => ggGHUtil.allocateCable(s, a, b, U, U, null, SAPCableType.MaxSag, 4, 0, 0, 0.1, false, false, 1, 1, 0.001);
            IStructBeam c = cable(1, 2);
            cable(2, 3);
            Assert.Equal("Cable1", ((SAPCable)c).Name);
            // The first cable is named from its type and new id, and node 1 finds the same object
            // as its frame towards node 2.
            Assert.Same(c, q.NodeManager[1].frameTo(2));

            // Id 99 names no element, so it gets an invalid plane while the list keeps one entry
            // per id. The cable runs along X from (0,0,0) to (2,0,0), so its plane normal is world
            // Z.
            List<Plane> o = ggGHUtil.getOrientations(new List<int> { c.ID, 99 });
            Near(Vector3d.ZAxis, o[0].Normal);
            Assert.False(o[1].IsValid);

            SAPFrame d = (SAPFrame)ggGHUtil.duplicateBeam(c);
            Assert.NotSame(c, d);
            Assert.Equal(new[] { 1, 2 }, d.NodeIDs);

            // Node 1 is used only by this cable, so it goes. Node 2 stays because cable 2–3 still
            // holds it.
            ggGHUtil.releaseElement(c.ID);
            Assert.Null(q.FrameManager[c.ID]);
            Assert.Null(q.NodeManager[1]);
            Assert.NotNull(q.NodeManager[2]);
        }

        [Fact]
        public void OrientationPlaneRules()
        {
            // Frame 1 runs 1→2 along X. A quarter-turn angle turns its local Z to −Y. With angle 0
            // and orientation node 4 at (0,5,0), local Z points toward that node, +Y.
            StructRegistry q = Reg(4102, P(0, 0, 0), P(4, 0, 0), P(4, 0, 3), P(0, 5, 0));
            SAPFrame f = Frame(q, 1, 1, 2);
            f.Angle = Math.PI / 2;
            Near(-Vector3d.YAxis, f.OrientationPlane().ZAxis);
            f.Angle = 0;
            f.OrientNodeID = 4;
            Near(Vector3d.YAxis, f.OrientationPlane().ZAxis);
            // The vertical frame from (4,0,0) to (4,0,3) gets world X as local Z.
            Plane up = Frame(q, 2, 2, 3).OrientationPlane();
            Near(Vector3d.XAxis, up.ZAxis);
            // The sloped frame (0,0,0)→(4,0,3) keeps local Z in the XZ plane, pointing up and
            // perpendicular to the member axis.
            Plane slope = Frame(q, 3, 1, 3).OrientationPlane();
            Assert.Equal(0, slope.ZAxis.Y, 9);
            Assert.True(slope.ZAxis.Z > 0 && Math.Abs(slope.ZAxis * slope.XAxis) < 1e-9);
        }

        [Fact]
        public void AreasAndSolidsRelease()
        {
            // Area 1 is the unit square 1-2-3-4. Area 2 is the triangle 2-5-3, which shares nodes
            // 2 and 3 with it.
            StructRegistry q = Reg(4103, P(0, 0, 0), P(1, 0, 0), P(1, 1, 0), P(0, 1, 0), P(2, 0, 0));
            SAPArea a1 = new SAPArea(1, 0, new[] { 1, 2, 3, 4 });
            q.addArea(a1);
            q.addArea(new SAPArea(2, 0, new[] { 2, 5, 3 }));
            var copy = ggGHUtil.duplicateFE(ggGHUtil.FE(1));
            Assert.NotSame(q.PlateManager[1], copy);
            Assert.Equal(q.PlateManager[1].NodeIDs, ((SAPArea)copy).NodeIDs);
            // Baking the copied quad into the active Rhino document gives a mesh with one vertex
            // per corner.
            Guid g = ggGHUtil.bakeFE(RhinoDoc.ActiveDoc, copy);
            Assert.Equal(4, ((Mesh)RhinoDoc.ActiveDoc.Objects.FindId(g).Geometry).Vertices.Count);

            // Nodes 1 and 4 belong only to area 1 and are removed. Node 2 survives through area 2
            // but no longer lists area 1.
            ggGHUtil.releaseFE(1);
            Assert.Null(q.PlateManager[1]);
            Assert.Null(q.NodeManager[1]);
            Assert.Null(q.NodeManager[4]);
            Assert.NotNull(q.NodeManager[2]);
            Assert.DoesNotContain(a1, q.NodeManager[2].ConnectedElements);

            q.SolidManager.Add(new SAPSolid(1, 0, new[] { 2, 3, 5 }));
            ggGHUtil.releaseSolid(1);
            // Id 7 names no solid, and releasing it must leave the registry unchanged. Nodes 2, 3
            // and 5 remain.
            ggGHUtil.releaseSolid(7);
            Assert.Null(q.SolidManager[1]);
            Assert.Equal(3, q.NodeManager.Count);
            ggGHUtil.releaseArea(2);
            ggGHUtil.releaseNode(5);
            Assert.Null(q.NodeManager[5]);

            // A node set to UseCount 2 survives the first release and disappears on the second.
            int lo = 1;
            SAPNode held = q.establishNode(P(3, 3, 0), ref lo, -1, out bool _);
            held.UseCount = 2; // held by two allocations
            ggGHUtil.releaseNode(held.cGUID);
            Assert.NotNull(q.NodeManager[held.cGUID]);
            ggGHUtil.releaseNode(held.cGUID);
            Assert.Null(q.NodeManager[held.cGUID]);
        }
    }
}
