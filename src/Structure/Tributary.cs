using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia {
  // Tributary areas: each planar loading face is split among the beams by nearest beam, measured in the load plane.
  internal class ey {
    public bool dan;
    readonly List<(int n0, int n1, Point3d a, Point3d b)> beams = new List<(int, int, Point3d, Point3d)>();
    readonly int fc;
    readonly double tol;

    public ey(List<IStructBeam> elements, StructureAnalysisModel model, bool b1, bool b2, bool b3, int maxFaceEdgeCount) {
      fc = maxFaceEdgeCount;
      tol = model.cqe > 0 ? model.cqe : 1e-6;
      foreach (StructElem e in elements.OfType<StructElem>()) {
        if (e.dih == null || e.dih.Length < 2) continue;
        StructNode p = model.cqk.csb[e.dih[0]], q = model.cqk.csb[e.dih[e.dih.Length - 1]];
        if (p != null && q != null) beams.Add((p.cxb, q.cxb, p.rfb, q.rfb));
      }
    }

    public List<StructLoadNode> dbq(List<Brep> loadings, List<StructLoadCase> cases, Plane structureRef, Plane loadRef, Vector3d optLoadDir, bool projectedAreas, double SIscale, List<Curve> tribAreaPerims, List<double> areas) {
      Vector3d dir = optLoadDir.IsValid && !optLoadDir.IsZero ? optLoadDir : -(structureRef.IsValid ? structureRef.ZAxis : Vector3d.ZAxis);
      dir.Unitize();
      double[] share = new double[beams.Count];
      foreach (Brep b0 in loadings.Where(b => b != null)) {
        Brep brep = b0.DuplicateBrep();
        brep.Transform(GGRhino.GGRhino.mXformFromCAD);
        foreach (BrepFace f in brep.Faces) {
          if (f.AdjacentEdges().Length > fc || !f.UnderlyingSurface().TryGetPlane(out Plane fp, tol)) continue;
          Plane m = projectedAreas ? new Plane(fp.Origin, dir) : loadRef.IsValid ? loadRef : fp;
          double cos = Math.Abs(m.ZAxis * fp.ZAxis);
          if (cos < 1e-6) {
            if (projectedAreas) continue;
            m = fp; cos = 1;
          }
          Func<Point3d, Point2d> uv = p => { m.ClosestParameter(p, out double u, out double v); return new Point2d(u, v); };
          List<Point2d> poly = new List<Point2d>();
          foreach (BrepTrim t in f.OuterLoop.Trims.Where(t => t.Edge != null)) {
            List<Point3d> pts = cv.Divide(t.Edge, double.MaxValue, 1e-3, new List<Point3d>(), tol);
            if (t.IsReversed()) pts.Reverse();
            poly.AddRange(pts.Take(pts.Count - 1).Select(uv));
          }
          List<(Point2d, Point2d)> seg = beams.Select(x => (uv(x.a), uv(x.b))).ToList();
          for (int i = 0; i < beams.Count; i++) {
            List<Point2d> r = poly;
            for (int j = 0; j < beams.Count && r.Count > 2; j++) {
              if (j == i) continue;
              int ii = i, jj = j;
              r = Clip(r, x => Dist(seg[ii], x) - Dist(seg[jj], x) + (ii < jj ? -1e-9 : 1e-9));
            }
            double a2 = 0;
            for (int k = 0; k < r.Count; k++) a2 += r[k].X * r[(k + 1) % r.Count].Y - r[(k + 1) % r.Count].X * r[k].Y;
            a2 = Math.Abs(a2) / 2;
            if (r.Count < 3 || a2 < tol * tol) continue;
            double a = (projectedAreas ? a2 : a2 / cos) * SIscale * SIscale;
            share[i] += a;
            areas?.Add(a);
            List<Point3d> outline = r.Select(x => {
              Point3d q = m.PointAt(x.X, x.Y);
              return q + m.ZAxis * (((fp.Origin - q) * fp.ZAxis) / (m.ZAxis * fp.ZAxis));
            }).ToList();
            outline.Add(outline[0]);
            tribAreaPerims?.Add(new PolylineCurve(outline));
          }
        }
      }
      List<StructLoadNode> loads = new List<StructLoadNode>();
      foreach (StructLoadCase c in cases)
        for (int i = 0; i < beams.Count; i++)
          if (share[i] > 0) {
            loads.Add(new StructLoadNode(c.cxb, beams[i].n0, dir * (share[i] / 2), Vector3d.Zero));
            loads.Add(new StructLoadNode(c.cxb, beams[i].n1, dir * (share[i] / 2), Vector3d.Zero));
          }
      return loads;
    }

    static double Dist((Point2d a, Point2d b) s, Point2d p) {
      Vector2d d = s.b - s.a;
      double l = d.X * d.X + d.Y * d.Y, t = l > 0 ? Math.Max(0, Math.Min(1, ((p.X - s.a.X) * d.X + (p.Y - s.a.Y) * d.Y) / l)) : 0;
      return p.DistanceTo(s.a + d * t);
    }

    // Keeps the part of the polygon where g <= 0; crossings found by bisection, the curve g = 0 between them traced by subdivision.
    static List<Point2d> Clip(List<Point2d> poly, Func<Point2d, double> g) {
      List<Point2d> r = new List<Point2d>();
      int exit = -1;
      for (int k = 0; k < poly.Count; k++) {
        Point2d a = poly[k], b = poly[(k + 1) % poly.Count];
        bool ina = g(a) <= 0;
        if (ina) r.Add(a);
        if (ina == g(b) <= 0) continue;
        Point2d x = Root(a, b, g);
        if (!ina && exit >= 0) Trace(r[exit], x, g, r, 0);
        r.Add(x);
        exit = ina ? r.Count - 1 : -1;
      }
      if (exit >= 0 && r.Count > 1) Trace(r[exit], r[0], g, r, 0);
      return r.Where((x, k) => x.DistanceTo(r[(k + 1) % r.Count]) > 1e-9).ToList();
    }

    static Point2d Root(Point2d lo, Point2d hi, Func<Point2d, double> g) {
      bool inlo = g(lo) <= 0;
      for (int n = 0; n < 50; n++) {
        Point2d mid = (lo + hi) / 2;
        if ((g(mid) <= 0) == inlo) lo = mid; else hi = mid;
      }
      return (lo + hi) / 2;
    }

    static void Trace(Point2d p, Point2d q, Func<Point2d, double> g, List<Point2d> r, int depth) {
      Vector2d d = q - p;
      Point2d m = (p + q) / 2, a = m + new Vector2d(-d.Y, d.X) / 2, b = m - new Vector2d(-d.Y, d.X) / 2;
      if (depth > 5 || d.Length < 1e-6 || (g(a) <= 0) == (g(b) <= 0)) return;
      Point2d x = Root(a, b, g);
      if (x.DistanceTo(m) < 1e-4 * d.Length) return;
      Trace(p, x, g, r, depth + 1);
      r.Add(x);
      Trace(x, q, g, r, depth + 1);
    }
  }
}
