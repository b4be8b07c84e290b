/*
 * Turns area loads on Breps into nodal forces. The constructor records each element's end nodes as
 * a support segment. distributeLoads splits every planar face's area among those segments, then
 * divides each segment's total between its two end nodes according to where the area's centroid
 * falls along it. share and mom collect over all faces and Breps before any load is made, so each
 * segment gets one resultant per case. The optional lists receive each segment's area per face and
 * the closed outlines of its region.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia {
  // Tributary areas: each planar loading face is meshed, each mesh vertex goes to the support nearest in space, and triangles
  // whose corners go to different supports are cut where the distances, interpolated linearly, are equal.
  internal class TributaryAnalyser {
    public bool dan;
    /// <summary>
    /// Index i here matches sup, share and mom in distributeLoads.
    /// </summary>
    readonly List<(int n0, int n1, Point3d a, Point3d b)> beams = new List<(int, int, Point3d, Point3d)>();
    /// <summary>
    /// Faces with more adjacent edges than this are skipped.
    /// </summary>
    readonly int fc;
    readonly double tol;

    public TributaryAnalyser(List<IStructBeam> elements, StructureAnalysisModel model, bool b1, bool b2, bool b3, int maxFaceEdgeCount) {
      fc = maxFaceEdgeCount;
      // A non-positive model tolerance falls back to 1e-6.
      tol = model.Tolerance > 0 ? model.Tolerance : 1e-6;
      foreach (StructElem e in elements.OfType<StructElem>()) {
        if (e.NodeIDs == null || e.NodeIDs.Length < 2) continue;
        // Only the first and last nodes are used, so inner nodes of an element take no load.
        StructNode p = model.ModelRegistry.NodeManager[e.NodeIDs[0]], q = model.ModelRegistry.NodeManager[e.NodeIDs[e.NodeIDs.Length - 1]];
        if (p != null && q != null) beams.Add((p.cGUID, q.cGUID, p.Point, q.Point));
      }
    }

    public List<StructLoadNode> distributeLoads(List<Brep> loadings, List<StructLoadCase> cases, Plane structureRef, Plane loadRef, Vector3d optLoadDir, bool projectedAreas, double SIscale, List<Curve> tribAreaPerims, List<double> areas) {
      // Defaults to the opposite of the structure plane's Z axis, or global -Z when that plane is
      // invalid. After unitizing, each force's magnitude equals its area.
      Vector3d dir = optLoadDir.IsValid && !optLoadDir.IsZero ? optLoadDir : -(structureRef.IsValid ? structureRef.ZAxis : Vector3d.ZAxis);
      dir.Unitize();
      double[] share = new double[beams.Count];
      Vector3d[] mom = new Vector3d[beams.Count];
      List<Line> sup = beams.Select(x => new Line(x.a, x.b)).ToList();
      foreach (Brep b0 in loadings.Where(b => b != null)) {
        Brep brep = b0.DuplicateBrep();
        // The copy keeps the caller's Brep untransformed.
        brep.Transform(GGRhino.GGRhino.mXformFromCAD);
        foreach (BrepFace f in brep.Faces) {
          if (sup.Count == 0 || f.AdjacentEdges().Length > fc || !f.UnderlyingSurface().TryGetPlane(out Plane fp, tol)) continue;
          // With projectedAreas, cos is |dir·normal|, so a face tilted 60° from dir counts half
          // its area. h is 1/40 of the face's bounding-box diagonal, e.g. 0.5 for a diagonal of
          // 20. A face edge-on to dir is not meshed.
          double cos = projectedAreas ? Math.Abs(dir * fp.ZAxis) : 1, h = f.GetBoundingBox(false).Diagonal.Length / 40;
          string msg = "";
          Mesh mesh = cos < 1e-6 ? null : Mesher.MeshBrep(f.DuplicateFace(false), beams.SelectMany(x => new[] { x.a, x.b }).ToList(), h, new Mesher.Options(tol) { MinEdgeLength = h / 10, AllowNewVertex = true }, ref msg);
          if (mesh == null) continue;
          Point3d[] P = mesh.Vertices.ToPoint3dArray();
          Func<int, int, double> d = (i, v) => sup[i].DistanceTo(P[v], true);
          // L[v] is the nearest segment; on equal distances the lower index wins, since OrderBy
          // keeps the original order.
          int[] L = P.Select((x, v) => Enumerable.Range(0, sup.Count).OrderBy(i => d(i, v)).First()).ToArray();
          // Keys: (u,u) is vertex u, (a,b) with a<b is the split point on edge a–b, and (-1-k,0)
          // is triangle k's inner point. That key is negative, so it cannot match a vertex.
          Dictionary<(int, int), Point3d> pt = new Dictionary<(int, int), Point3d>();
          double[] fa = new double[sup.Count];
          Vector3d[] fm = new Vector3d[sup.Count];
          HashSet<((int, int), (int, int))>[] E = sup.Select(x => new HashSet<((int, int), (int, int))>()).ToArray();
          for (int k = 0; k < mesh.Faces.Count; k++) {
            int[] t = { mesh.Faces[k].A, mesh.Faces[k].B, mesh.Faces[k].C };
            bool three = t.Select(v => L[v]).Distinct().Count() == 3;
            if (three) {
              // When all three corners go to different supports, the cross product of the two
              // difference vectors gives barycentric weights of the point where the three
              // interpolated distances are equal. Dividing by their sum makes the weights add up
              // to 1; if any weight is negative, the triangle's centroid is used instead.
              Func<int, int, Vector3d> g = (s, r) => new Vector3d(d(s, t[0]) - d(r, t[0]), d(s, t[1]) - d(r, t[1]), d(s, t[2]) - d(r, t[2]));
              Vector3d w = Vector3d.CrossProduct(g(L[t[0]], L[t[1]]), g(L[t[0]], L[t[2]]));
              w /= w.X + w.Y + w.Z;
              if (!(w.X >= 0 && w.Y >= 0 && w.Z >= 0)) w = new Vector3d(1, 1, 1) / 3;
              pt[(-1 - k, 0)] = P[t[0]] * w.X + P[t[1]] * w.Y + P[t[2]] * w.Z;
            }
            Dictionary<int, List<(int, int)>> poly = new Dictionary<int, List<(int, int)>>();
            Func<int, List<(int, int)>> at = s => poly.TryGetValue(s, out List<(int, int)> l) ? l : poly[s] = new List<(int, int)>();
            for (int j = 0; j < 3; j++) {
              // An edge is met from both triangles that share it; ordering the ends as a<b gives
              // the same key and split point from either side.
              int u = t[j], v = t[(j + 1) % 3], a = Math.Min(u, v), b = Math.Max(u, v);
              pt[(u, u)] = P[u];
              at(L[u]).Add((u, u));
              if (L[u] == L[v]) continue;
              // ga ≤ 0 and gb ≥ 0, since each end is nearest its own support, so the split lies on
              // the edge. For example, ga = -2 and gb = 1 put it 2/3 of the way from a.
              double ga = d(L[a], a) - d(L[b], a), gb = d(L[a], b) - d(L[b], b);
              pt[(a, b)] = P[a] + (P[b] - P[a]) * (ga / (ga - gb));
              // Walking the triangle in order gives each support's polygon its corners, its split
              // points and, for a three-way triangle, the inner point right after the exit point.
              at(L[u]).Add((a, b));
              if (three) at(L[u]).Add((-1 - k, 0));
              at(L[v]).Add((a, b));
            }
            foreach (var e in poly)
              for (int i = 0; i < e.Value.Count; i++) {
                (int, int) m = e.Value[i], n = e.Value[(i + 1) % e.Value.Count];
                Point3d o = pt[e.Value[0]], p = pt[m], q = pt[n];
                // Fan triangles from the polygon's first point give a signed area along the face
                // normal. The area/3 weight on the summed corners adds the centroid moment.
                double a = Vector3d.CrossProduct(p - o, q - o) * fp.ZAxis / 2;
                fa[e.Key] += a;
                fm[e.Key] += new Vector3d(o + p + q) * (a / 3);
                // An edge walked both ways by neighbouring triangles cancels, so E keeps only each
                // region's outline.
                if (!E[e.Key].Remove((n, m))) E[e.Key].Add((m, n));
              }
          }
          for (int i = 0; i < sup.Count; i++) {
            // Abs drops the sign from face orientation, and SIscale is squared because it scales
            // lengths.
            double A = Math.Abs(fa[i]) * cos * SIscale * SIscale;
            if (A <= 0) continue;
            share[i] += A;
            // fm/fa is this region's centroid; weighting it by A lets mom sum centroids across
            // faces.
            mom[i] += fm[i] / fa[i] * A;
            areas?.Add(A);
            List<((int, int) a, (int, int) b)> el = E[i].ToList();
            while (el.Count > 0) {
              Polyline pl = new Polyline();
              (int, int) c = el[0].a;
              // Follows edges head to tail from the first remaining edge until none starts at the
              // current point. Each closed loop becomes its own curve.
              for (int j = 0; j >= 0; j = el.FindIndex(x => x.a == c)) {
                pl.Add(pt[c]);
                c = el[j].b;
                el.RemoveAt(j);
              }
              pl.Add(pl[0]);
              pl.ReduceSegments(tol);
              tribAreaPerims?.Add(new PolylineCurve(pl));
            }
          }
        }
      }
      List<StructLoadNode> loads = new List<StructLoadNode>();
      foreach (StructLoadCase c in cases)
        for (int i = 0; i < beams.Count; i++)
          if (share[i] > 0) {
            // s is where the overall centroid projects onto the segment, clamped to 0..1. For
            // example, an area of 10 with s = 0.3 gives 7 to n0 and 3 to n1. Every case gets the
            // same forces under its own cGUID.
            double s = Math.Max(0, Math.Min(1, sup[i].ClosestParameter(new Point3d(mom[i] / share[i]))));
            loads.Add(new StructLoadNode(c.cGUID, beams[i].n0, dir * (share[i] * (1 - s)), Vector3d.Zero));
            loads.Add(new StructLoadNode(c.cGUID, beams[i].n1, dir * (share[i] * s), Vector3d.Zero));
          }
      return loads;
    }
  }
}
