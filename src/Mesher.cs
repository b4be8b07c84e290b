/*
 * Turns a brep whose faces are all planar into one triangle mesh. All candidate points share one
 * list, in this order: brep vertices, interior edge points, then each face's lattice, given and
 * refinement points. Faces that meet at an edge therefore use the same indices, and the mesh stays
 * connected. Each face is mapped to its plane's 2D parameters, triangulated by Delaunay, filtered
 * by its loops and refined at long edges. At the end only points used by some triangle are copied
 * into the mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace ZenviNia {
  // Mesher for faceted breps: each planar face is triangulated on its plane, edges divided once and shared.
  internal static class Mesher {
    internal class Options {
      /// <summary>
      /// tol is the geometric tolerance, and MinEdgeLength the spacing kept from boundaries and
      /// other points. AngleTolerance is the kink angle in radians passed to Divide.
      /// </summary>
      public double tol, MinEdgeLength, AngleTolerance;
      public bool AllowNewVertex, bir;
      public Options(double tolerance) { tol = tolerance; }
    }

    internal static Mesh MeshBrep(Brep brep, List<Point3d> points, double edgeLength, Options options, ref string message) {
      // A target length not above tol means no length limit, and tol itself is at least 1e-9.
      double tol = Math.Max(options.tol, 1e-9), h = edgeLength > tol ? edgeLength : double.MaxValue;
      List<Point3d> given = (points ?? new List<Point3d>()).Distinct().ToList();
      List<Point3d> P = new List<Point3d>();
      int[] vx = new int[brep.Vertices.Count];
      // vx maps a brep vertex index to its point index, so every edge ending at that vertex reuses
      // it.
      for (int i = 0; i < vx.Length; i++) { vx[i] = P.Count; P.Add(brep.Vertices[i].Location); }
      List<int>[] ed = new List<int>[brep.Edges.Count];
      foreach (BrepEdge e in brep.Edges) {
        // Without AllowNewVertex, edges break only at kinks and at given points.
        List<Point3d> pts = Divide(e, options.AllowNewVertex ? h : double.MaxValue, Math.Max(options.AngleTolerance, 1e-3), given, tol);
        List<int> ids = new List<int> { vx[e.StartVertex.VertexIndex] };
        for (int i = 1; i + 1 < pts.Count; i++) { ids.Add(P.Count); P.Add(pts[i]); }
        ids.Add(vx[e.EndVertex.VertexIndex]);
        ed[e.EdgeIndex] = ids;
      }
      Mesh mesh = new Mesh();
      mesh.Vertices.UseDoublePrecisionVertices = true;
      List<int[]> tris = new List<int[]>();
      foreach (BrepFace f in brep.Faces) {
        // One non-planar face fails the whole call with null and a message.
        if (!f.UnderlyingSurface().TryGetPlane(out Plane pl, tol)) {
          message = "Face " + f.FaceIndex + " is not planar";
          return null;
        }
        List<List<int>> loops = new List<List<int>>();
        foreach (BrepLoop lp in f.Loops) {
          List<int> l = new List<int>();
          foreach (BrepTrim t in lp.Trims) {
            if (t.Edge == null) continue;
            List<int> ids = new List<int>(ed[t.Edge.EdgeIndex]);
            if (t.IsReversed()) ids.Reverse();
            // The last point of each trim is the first of the next, so it is left out to keep the
            // loop free of repeats; reversed trims are flipped first.
            l.AddRange(ids.Take(ids.Count - 1));
          }
          // The outer loop goes first, so polys[0] is the boundary and the rest are holes; loops
          // of fewer than three points are dropped.
          if (l.Count > 2) { if (lp.LoopType == BrepLoopType.Outer) loops.Insert(0, l); else loops.Add(l); }
        }
        if (loops.Count == 0) continue;
        List<int> vid = loops.SelectMany(l => l).Distinct().ToList();
        Func<Point3d, Point2d> uv = p => { pl.ClosestParameter(p, out double u, out double v); return new Point2d(u, v); };
        List<Point2d> q = vid.Select(i => uv(P[i])).ToList();
        List<Point2d[]> polys = loops.Select(l => l.Select(i => uv(P[i])).ToArray()).ToList();
        Func<Point2d, bool> inside = p => Inside(polys[0], p) && !polys.Skip(1).Any(o => Inside(o, p));
        Func<Point2d, double> bd = p => polys.Min(o => Dist(o, p));
        List<Point2d> extra = new List<Point2d>();
        // Builds a triangular lattice with rows dy = h·√3/2 apart, odd rows shifted h/2, centred
        // in the outer loop's box. Example: h = 1 on a 5 by 3 box gives dy ≈ 0.866, ny = 3, nx = 5
        // and a first row 0.201 above the box. Points closer than max(0.6h, MinEdgeLength) to a
        // boundary are dropped.
        if (options.AllowNewVertex && h < double.MaxValue) {
          BoundingBox bb = new BoundingBox(polys[0].Select(p => new Point3d(p.X, p.Y, 0)));
          double dy = h * Math.Sqrt(3) / 2;
          int ny = (int)(bb.Diagonal.Y / dy), nx = (int)(bb.Diagonal.X / h);
          double y0 = bb.Min.Y + (bb.Diagonal.Y - ny * dy) / 2, x0 = bb.Min.X + (bb.Diagonal.X - nx * h) / 2;
          for (int j = 0; j <= ny; j++)
            for (int i = -1; i <= nx; i++) {
              Point2d p = new Point2d(x0 + i * h + (j % 2) * h / 2, y0 + j * dy);
              if (inside(p) && bd(p) > Math.Max(0.6 * h, options.MinEdgeLength)) extra.Add(p);
            }
        }
        foreach (Point3d g in given) {
          Point2d p = uv(g);
          // A given point is used only if it lies on the plane, strictly inside and off the
          // boundary, and not on an existing vertex; lattice points too close to it are then
          // removed.
          if (Math.Abs(pl.DistanceTo(g)) > tol || !inside(p) || bd(p) <= tol || vid.Any(i => P[i].DistanceTo(g) <= tol)) continue;
          extra.RemoveAll(x => x.DistanceTo(p) < Math.Max(options.MinEdgeLength, h / 2));
          vid.Add(P.Count); P.Add(g); q.Add(p);
        }
        foreach (Point2d p in extra) { vid.Add(P.Count); P.Add(pl.PointAt(p.X, p.Y)); q.Add(p); }
        Func<int[], Point2d> cen = t => new Point2d((q[t[0]].X + q[t[1]].X + q[t[2]].X) / 3, (q[t[0]].Y + q[t[1]].Y + q[t[2]].Y) / 3);
        for (int it = 0; ; it++) {
          // Cross above tol² drops slivers and clockwise triangles, and a centroid outside the
          // loops drops triangles over holes or concavities.
          List<int[]> tr = Delaunay(q).Where(t => inside(cen(t)) && Cross(q[t[0]], q[t[1]], q[t[2]]) > tol * tol).ToList();
          List<Point2d> add = new List<Point2d>();
          // At most ten refinement rounds run; on the eleventh pass nothing is added and the
          // triangles are kept.
          if (options.AllowNewVertex && it < 10)
            foreach (int[] t in tr)
              for (int k = 0; k < 3; k++) {
                Point2d a = q[t[k]], b = q[t[(k + 1) % 3]], c = (a + b) / 2;
                // The midpoint of an edge longer than 1.3h is added if it is inside, away from the
                // boundary, and farther than max(MinEdgeLength, h/3) from every point, including
                // those added this round.
                if (a.DistanceTo(b) > 1.3 * h && inside(c) && bd(c) > options.MinEdgeLength && q.Concat(add).All(x => x.DistanceTo(c) > Math.Max(options.MinEdgeLength, h / 3))) add.Add(c);
              }
          if (add.Count == 0) {
            // Local indices map back through vid, and faces with reversed orientation swap two
            // corners so the winding follows the face.
            tris.AddRange(tr.Select(t => t.Select(k => vid[k]).ToArray()).Select(t => f.OrientationIsReversed ? new[] { t[0], t[2], t[1] } : t));
            break;
          }
          foreach (Point2d p in add) { vid.Add(P.Count); P.Add(pl.PointAt(p.X, p.Y)); q.Add(p); }
        }
      }
      // -1 marks points not yet in the mesh; each point is added on first use, so unused points
      // never reach it.
      int[] map = new int[P.Count];
      for (int i = 0; i < map.Length; i++) map[i] = -1;
      foreach (int[] t in tris) {
        for (int k = 0; k < 3; k++) if (map[t[k]] < 0) map[t[k]] = mesh.Vertices.Add(P[t[k]]);
        mesh.Faces.AddFace(map[t[0]], map[t[1]], map[t[2]]);
      }
      mesh.Normals.ComputeNormals();
      return mesh;
    }

    // Divides a curve into pieces of at most h, breaking it at kinks sharper than ang and at the given points on it.
    internal static List<Point3d> Divide(Curve c, double h, double ang, List<Point3d> given, double tol) {
      List<Point3d> s = new List<Point3d>();
      // Polylines keep their vertices, while other curves are sampled at 65 points even in
      // parameter; l holds the running length.
      if (c.TryGetPolyline(out Polyline pl)) s.AddRange(pl);
      else for (int i = 0; i <= 64; i++) s.Add(c.PointAt(c.Domain.ParameterAt(i / 64.0)));
      int m = s.Count - 1;
      double[] l = new double[m + 1];
      for (int i = 1; i <= m; i++) l[i] = l[i - 1] + s[i].DistanceTo(s[i - 1]);
      // Break points are keyed by length along the curve: both ends, then kinks.
      SortedList<double, Point3d> fix = new SortedList<double, Point3d> { [0] = s[0], [l[m]] = s[m] };
      for (int i = 1; i < m; i++)
        if (Vector3d.VectorAngle(s[i] - s[i - 1], s[i + 1] - s[i]) > ang) fix[l[i]] = s[i];
      foreach (Point3d g in given)
        for (int i = 1; i <= m; i++) {
          Line ln = new Line(s[i - 1], s[i]);
          double a = l[i - 1] + Math.Max(0, Math.Min(1, ln.ClosestParameter(g))) * (l[i] - l[i - 1]);
          // A given point within tol of a segment is attached to the first such segment, unless a
          // break point is already within tol of its position.
          if (ln.DistanceTo(g, true) > tol || fix.Keys.Any(k => Math.Abs(k - a) <= tol)) continue;
          fix[a] = g;
          break;
        }
      List<Point3d> r = new List<Point3d> { s[0] };
      for (int j = 1; j < fix.Count; j++) {
        double a = fix.Keys[j - 1], b = fix.Keys[j];
        // Each span is split into n equal pieces, and the 1e-6 keeps exact multiples from gaining
        // one: length 3 with h = 1 gives 3, and h = MaxValue gives 1.
        int n = Math.Max(1, (int)Math.Ceiling((b - a) / h - 1e-6));
        for (int k = 1, i = 1; k < n; k++) {
          double x = a + (b - a) * k / n;
          while (l[i] < x) i++;
          r.Add(s[i - 1] + (s[i] - s[i - 1]) * ((x - l[i - 1]) / (l[i] - l[i - 1])));
        }
        r.Add(fix.Values[j]);
      }
      return r;
    }

    internal static bool Inside(IList<Point2d> poly, Point2d p) {
      bool r = false;
      // Even-odd ray cast toward +X; a point exactly on an edge may fall either way.
      for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
        if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) && p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X)
          r = !r;
      return r;
    }

    static double Dist(IList<Point2d> poly, Point2d p) {
      double d = double.MaxValue;
      for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
        d = Math.Min(d, new Line(new Point3d(poly[j].X, poly[j].Y, 0), new Point3d(poly[i].X, poly[i].Y, 0)).DistanceTo(new Point3d(p.X, p.Y, 0), true));
      return d;
    }

    /// <summary>
    /// Twice the signed area, positive for counter-clockwise order.
    /// </summary>
    static double Cross(Point2d a, Point2d b, Point2d c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);

    // Bowyer-Watson; triangles are counter-clockwise.
    static List<int[]> Delaunay(List<Point2d> p) {
      int n = p.Count;
      BoundingBox bb = new BoundingBox(p.Select(x => new Point3d(x.X, x.Y, 0)));
      double s = Math.Max(bb.Diagonal.Length, 1e-9);
      // Scaling by the box diagonal puts every point within 0.5 of the origin, well inside the
      // fixed super-triangle.
      List<Point2d> v = p.Select(x => new Point2d((x.X - bb.Center.X) / s, (x.Y - bb.Center.Y) / s)).ToList();
      v.AddRange(new[] { new Point2d(-100, -100), new Point2d(100, -100), new Point2d(0, 100) });
      List<int[]> t = new List<int[]> { new[] { n, n + 1, n + 2 } };
      for (int i = 0; i < n; i++) {
        List<int[]> bad = t.Where(x => InCircle(v[x[0]], v[x[1]], v[x[2]], v[i])).ToList();
        List<(int, int)> e = bad.SelectMany(x => new[] { (x[0], x[1]), (x[1], x[2]), (x[2], x[0]) }).ToList();
        // The cavity's boundary is every edge whose reverse is not also in it, and each such edge
        // is joined to the new point.
        t.RemoveAll(bad.Contains);
        foreach (var (a, b) in e)
          if (!e.Contains((b, a))) t.Add(new[] { a, b, i });
      }
      // Triangles touching the super-triangle are dropped, leaving indices into p.
      t.RemoveAll(x => x.Any(k => k >= n));
      return t;
    }

    static bool InCircle(Point2d a, Point2d b, Point2d c, Point2d p) {
      double ax = a.X - p.X, ay = a.Y - p.Y, bx = b.X - p.X, by = b.Y - p.Y, cx = c.X - p.X, cy = c.Y - p.Y;
      double det = (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay) + (cx * cx + cy * cy) * (ax * by - bx * ay);
      // Positive when p is inside the circle through a counter-clockwise a, b, c. The relative
      // threshold keeps co-circular points, such as the fourth corner of a square, outside.
      return det > 1e-12 * (ax * ax + ay * ay + bx * bx + by * by + cx * cx + cy * cy);
    }
  }
}
