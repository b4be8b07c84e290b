/*
 * Tests two things: meshing planar Breps with Mesher.MeshBrep, and spreading a floor load onto
 * frames with TributaryAnalyser.distributeLoads. The mesh tests check triangle-only output, the
 * total area, an upper bound on edge length, kept input points, welded closed shells and a null
 * result with a message for curved faces. The load tests build frames in a fresh N_m_C database,
 * load a 4×2 rectangle and check the tributary areas, the closed perimeters and node forces that
 * sum to −8 for the 8 m² floor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Tests
{
    [Collection("model")]
    public class GeometryTests
    {
        /// <summary>
        /// A flat surface on world XY from the origin to (x, y), wrapped as a Brep.
        /// </summary>
        static Brep Rect(double x, double y) => Brep.CreateFromSurface(new PlaneSurface(Plane.WorldXY, new Interval(0, x), new Interval(0, y)));

        [Fact]
        public void RectangleIsMeshedIntoSmallTrianglesKeepingGivenPoint()
        {
            string msg = "";
            Point3d p = new Point3d(0.7, 0.3, 0);
            // Target edge length is 0.5, minimum edge 0.05, and new vertices are allowed. Point p
            // must end up as a mesh vertex.
            Mesh m = Mesher.MeshBrep(Rect(2, 1), new List<Point3d> { p }, 0.5, new Mesher.Options(0.001) { MinEdgeLength = 0.05, AllowNewVertex = true }, ref msg);
            double area = 0, longest = 0;
            foreach (MeshFace f in m.Faces)
            {
                Point3d a = m.Vertices[f.A], b = m.Vertices[f.B], c = m.Vertices[f.C];
                Assert.True(f.IsTriangle);
                // Half the cross product's length is the triangle's area. The total must equal the
                // 2×1 rectangle's area of 2.
                area += Vector3d.CrossProduct(b - a, c - a).Length / 2;
                longest = new[] { a.DistanceTo(b), b.DistanceTo(c), c.DistanceTo(a), longest }.Max();
            }
            Assert.Equal(2, area, 4);
            // Edges may exceed the 0.5 target by up to 35%, so the longest allowed is 0.675.
            Assert.True(longest <= 0.5 * 1.35, "longest edge " + longest);
            Assert.Contains(m.Vertices, v => ((Point3d)v).DistanceTo(p) < 1e-6);
        }

        [Fact]
        public void SharedEdgesAreWeldedAndNoNewVerticesWhenNotAllowed()
        {
            string msg = "";
            Mesh box = Mesher.MeshBrep(Brep.CreateFromBox(new BoundingBox(0, 0, 0, 2, 1, 1)), null, 0.4, new Mesher.Options(0.001) { MinEdgeLength = 0.04, AllowNewVertex = true }, ref msg);
            // Each of the box's six faces is meshed separately. The result is closed only if
            // shared edges are welded.
            Assert.True(box.IsClosed);
            Mesh few = Mesher.MeshBrep(Rect(2, 1), new List<Point3d> { new Point3d(0.7, 0.3, 0) }, 0.5, new Mesher.Options(0.001) { AllowNewVertex = false }, ref msg);
            // With no new vertices allowed, the rectangle keeps only its four corners plus the
            // given point, 5 vertices in all.
            Assert.Equal(5, few.Vertices.Count);
        }

        [Fact]
        public void NonPlanarFaceGivesNullWithMessage()
        {
            string msg = "";
            // A sphere has no planar face, so meshing fails with null and a non-empty message.
            Assert.Null(Mesher.MeshBrep(Brep.CreateFromSphere(new Sphere(Point3d.Origin, 1)), null, 0.5, new Mesher.Options(0.001) { AllowNewVertex = true }, ref msg));
            Assert.NotEmpty(msg);
        }

        [Fact]
        public void RectangleOverTwoBeamsIsSplitBetweenThem()
        {
            ggGHUtil.changeDatabase(902);
            ggGHUtil.resetDatabase();
            StructureAnalysisModel model = ggGHUtil.gModel;
            model.Units = StructureAnalysisModel.UNITS.N_m_C;
            StructRegistry r = model.ModelRegistry;
            int lo = 1;
            SAPFrame Beam(int id, double y)
            {
                // Both frames are 4 m along X, at y=0 and y=2, so the 4×2 rectangle lies between
                // them.
                SAPFrame f = new SAPFrame(id, 0, r.establishNode(new Point3d(0, y, 0), ref lo, 0.001, out bool n1).cGUID, r.establishNode(new Point3d(4, y, 0), ref lo, 0.001, out bool n2).cGUID);
                r.addFrame(f);
                return f;
            }
            List<IStructBeam> beams = new List<IStructBeam> { Beam(1, 0), Beam(2, 2) };
            List<StructLoadCase> cases = new List<StructLoadCase> { new StructLoadCase(1, "A"), new StructLoadCase(2, "B") };
            List<double> areas = new List<double>();
            List<Curve> perims = new List<Curve>();
            List<StructLoadNode> loads = new TributaryAnalyser(beams, model, false, true, true, int.MaxValue).distributeLoads(new List<Brep> { Rect(4, 2) }, cases, Plane.WorldXY, Plane.WorldXY, Vector3d.Unset, false, 1, perims, areas);
            Assert.Equal(2, areas.Count);
            // Each frame takes half of the 8 m² and gets one perimeter.
            Assert.All(areas, a => Assert.Equal(4, a, 6));
            Assert.Equal(2, perims.Count);
            foreach (StructLoadCase c in cases)
            {
                List<StructLoadNode> l = loads.Where(x => x.LoadCase == c.cGUID).ToList();
                // Per case there are four node loads, one at each end of each beam, summing to −8
                // in Z.
                Assert.Equal(4, l.Count);
                Assert.Equal(-8, l.Sum(x => x.Force.Z), 6);
            }
        }

        [Fact]
        public void BeamInsideTheFaceGetsItsShare()
        {
            ggGHUtil.changeDatabase(903);
            ggGHUtil.resetDatabase();
            ggGHUtil.gModel.Units = StructureAnalysisModel.UNITS.N_m_C;
            StructRegistry r = ggGHUtil.gModel.ModelRegistry;
            int lo = 1, id = 1;
            // The first four frames are the rectangle's edges, in the order y=0, x=4, y=2, x=0.
            // The fifth splits it at x=2.
            double[][] xy = { new double[] { 0, 0, 4, 0 }, new double[] { 4, 0, 4, 2 }, new double[] { 4, 2, 0, 2 }, new double[] { 0, 2, 0, 0 }, new double[] { 2, 0, 2, 2 } };
            List<IStructBeam> beams = xy.Select(c =>
            {
                SAPFrame f = new SAPFrame(id++, 0, r.establishNode(new Point3d(c[0], c[1], 0), ref lo, 0.001, out bool n1).cGUID, r.establishNode(new Point3d(c[2], c[3], 0), ref lo, 0.001, out bool n2).cGUID);
                r.addFrame(f);
                return (IStructBeam)f;
            }).ToList();
            List<double> areas = new List<double>();
            List<Curve> perims = new List<Curve>();
            List<StructLoadNode> loads = new TributaryAnalyser(beams, ggGHUtil.gModel, false, true, true, int.MaxValue).distributeLoads(new List<Brep> { Rect(4, 2) }, new List<StructLoadCase> { new StructLoadCase(1, "A") }, Plane.WorldXY, Plane.WorldXY, Vector3d.Unset, false, 1, perims, areas);
            // Areas follow frame order. The 4 m edges get 2 each, the 2 m edges 1 each and the
            // middle frame 2, which totals 8.
            Assert.Equal(new[] { 2.0, 1, 2, 1, 2 }, areas.Select(a => Math.Round(a, 6)));
            Assert.Equal(5, perims.Count(c => c.IsClosed));
            Assert.Equal(-8, loads.Sum(x => x.Force.Z), 6);
        }
    }
}
