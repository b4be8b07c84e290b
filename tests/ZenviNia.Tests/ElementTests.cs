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
        static StructRegistry Reg(ulong id, params Point3d[] pts)
        {
            ggGHUtil.changeDatabase(id);
            ggGHUtil.resetDatabase();
            StructRegistry q = ggGHUtil.gModel.cqk;
            int lo = 1;
            foreach (Point3d p in pts)
                q.cto(p, ref lo, -1, out bool _);
            return q;
        }

        static SAPFrame Frame(StructRegistry q, int id, int n1, int n2)
        {
            var f = new SAPFrame(id, 0, n1, n2);
            q.cua(f);
            return f;
        }

        static readonly Point3d U = Point3d.Unset;
        static Point3d P(double x, double y, double z) => new Point3d(x, y, z);
        static void Near(Vector3d a, Vector3d b) => Assert.True(a.EpsilonEquals(b, 1e-9), a + " / " + b);

        [Fact]
        public void CableBetweenNodes()
        {
            StructRegistry q = Reg(4101, P(0, 0, 0), P(2, 0, 0), P(2, 0, 3));
            SAPSect s = new SAPSect(5, "C", null);
            q.crr.Add(s);
            Func<int, int, IStructBeam> cable = (a, b) => ggGHUtil.allocateCable(s, a, b, U, U, null, SAPCableType.MaxSag, 4, 0, 0, 0.1, false, false, 1, 1, 0.001);
            IStructBeam c = cable(1, 2), c2 = cable(2, 3);
            Assert.Equal("Cable1", ((SAPCable)c).Name);
            Assert.Same(c, q.csb[1].con(2));

            List<Plane> o = ggGHUtil.getOrientations(new List<int> { c.ID, c2.ID, 99 });
            Near(Vector3d.ZAxis, o[0].Normal);
            Assert.Equal(P(2, 0, 0), o[1].Origin);
            Near(Vector3d.XAxis, o[1].Normal);
            Assert.False(o[2].IsValid);

            SAPFrame d = (SAPFrame)ggGHUtil.duplicateBeam(c);
            Assert.NotSame(c, d);
            Assert.Equal(new[] { 1, 2 }, d.dih);

            Guid g = ggGHUtil.bakeElement(RhinoDoc.ActiveDoc, (SAPFrame)c2);
            Assert.Equal(3, ((Curve)RhinoDoc.ActiveDoc.Objects.FindId(g).Geometry).PointAtEnd.Z, 6);

            ggGHUtil.releaseElement(c.ID);
            Assert.Null(q.crx[c.ID]);
            Assert.Null(q.csb[1]);
            Assert.NotNull(q.csb[2]);
        }

        [Fact]
        public void OrientationPlaneRules()
        {
            StructRegistry q = Reg(4102, P(0, 0, 0), P(4, 0, 0), P(4, 0, 3), P(0, 5, 0));
            SAPFrame f = Frame(q, 1, 1, 2);
            f.rfl = Math.PI / 2;
            Near(-Vector3d.YAxis, f.OrientationPlane().ZAxis);
            f.rfl = 0;
            f.dig = 4;
            Near(Vector3d.YAxis, f.OrientationPlane().ZAxis);
            Plane up = Frame(q, 2, 2, 3).OrientationPlane();
            Near(Vector3d.XAxis, up.ZAxis);
            Plane slope = Frame(q, 3, 1, 3).OrientationPlane();
            Assert.Equal(0, slope.ZAxis.Y, 9);
            Assert.True(slope.ZAxis.Z > 0 && Math.Abs(slope.ZAxis * slope.XAxis) < 1e-9);

            SAPFrame o = Frame(q, 4, 4, 2);
            o.dik = new[] { new Vector3d(0, 0, 0.5), Vector3d.Zero };
            Assert.Equal(P(0, 5, 0.5), ((Curve)o.dfz()).PointAtStart);
            o.mAxisCurve = new ArcCurve(new Arc(P(0, 5, 0), P(2, 3, 1), P(4, 0, 0)));
            Assert.IsType<ArcCurve>(o.dfz());
        }

        [Fact]
        public void AreasAndSolidsRelease()
        {
            StructRegistry q = Reg(4103, P(0, 0, 0), P(1, 0, 0), P(1, 1, 0), P(0, 1, 0), P(2, 0, 0));
            SAPArea a1 = new SAPArea(1, 0, new[] { 1, 2, 3, 4 });
            q.cty(a1);
            q.cty(new SAPArea(2, 0, new[] { 2, 5, 3 }));
            var copy = ggGHUtil.duplicateFE(ggGHUtil.FE(1));
            Assert.NotSame(q.csw[1], copy);
            Assert.Equal(q.csw[1].dih, ((SAPArea)copy).dih);
            Guid g = ggGHUtil.bakeFE(RhinoDoc.ActiveDoc, copy);
            Assert.Equal(4, ((Mesh)RhinoDoc.ActiveDoc.Objects.FindId(g).Geometry).Vertices.Count);

            ggGHUtil.releaseFE(1);
            Assert.Null(q.csw[1]);
            Assert.Null(q.csb[1]);
            Assert.Null(q.csb[4]);
            Assert.NotNull(q.csb[2]);
            Assert.DoesNotContain(a1, q.csb[2].cnp);

            q.cta.Add(new SAPSolid(1, 0, new[] { 2, 3, 5 }));
            ggGHUtil.releaseSolid(1);
            ggGHUtil.releaseSolid(7);
            Assert.Null(q.cta[1]);
            Assert.Equal(3, q.csb.Count);
            ggGHUtil.releaseArea(2);
            ggGHUtil.releaseNode(5);
            Assert.Null(q.csb[5]);
        }

        [Fact]
        public void LicenceChecksRefuse()
        {
            StructRegistry q = Reg(4104, P(0, 0, 0), P(1, 0, 0));
            SAPArea extra = null;
            var atts = new StructElem.StructFiniteElemAtts(1, "", 1, System.Drawing.Color.Empty, false, 1, null, null, 0.01, 0);
            var calls = new Action[] {
                () => ggGHUtil.allocateBeam(new StructElem.StructCurveElemAtts(), 0, 1, 2, U, U, null, 0, U, 0),
                () => ggGHUtil.allocateTendon(null, new SAPTendonAtts(), 0, 1, 2, U, U, null, 0, U, 0),
                () => ggGHUtil.allocateLink(new SAPSect(1, "L", null), 1, 2, U, U, null, 0, 1, 1, 0),
                () => ggGHUtil.TransformBeam(1, 1, 1, 0, Transform.Identity, 0),
                () => ggGHUtil.allocateFE(0, 0, 1, 2, 1, 0, U, U, U, U, null, Vector3d.Unset, 0, ref extra, 1, 1, true, false),
                () => ggGHUtil.MeshGenFE(new List<int> { 1 }, new Mesh(), atts, out _, false, null, null, null, out _),
                () => ggGHUtil.MeshFacetedBrep(1, null, atts, null, 0.5, out _, true) };
            foreach (Action a in calls)
                Assert.NotEmpty(Assert.Throws<Exception>(a).Message);
            Polyline sq = new Polyline(new[] { Point3d.Origin, P(1, 0, 0), P(1, 1, 0), Point3d.Origin });
            Assert.Null(ggGHUtil.allocateArea(null, sq, "", Vector3d.Unset, null, out _));
            Assert.Equal(0, q.crx.Count + q.csw.Count);
        }
    }
}
