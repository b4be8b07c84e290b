using System;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Xunit;
using ZenviNia.Structure;
using ZenviNia.Structure.SAP;

namespace ZenviNia.Tests
{
    [CollectionDefinition("model")]
    public class ModelCollection { }

    [Collection("model")]
    public class ModelTests
    {
        static StructRegistry Fresh(ulong id)
        {
            ggGHUtil.changeDatabase(id);
            ggGHUtil.resetDatabase();
            return ggGHUtil.gModel.cqk;
        }

        [Fact]
        public void DatabasesAreReusedClosedAndReset()
        {
            ggGHUtil.changeDatabase(101);
            StructureAnalysisModel first = ggGHUtil.gModel;
            int count = ggGHUtil.gModels.Count;
            ggGHUtil.changeDatabase(102);
            ggGHUtil.changeDatabase(101);
            Assert.Same(first, ggGHUtil.gModel);
            Assert.Equal(count + 1, ggGHUtil.gModels.Count);
            bool added;
            int lo = 1;
            first.cqk.cto(new Point3d(1, 2, 3), ref lo, 0.01, out added);
            ggGHUtil.resetDatabase();
            Assert.Equal(0, first.cqk.csb.Count);
            ggGHUtil.closeDatabase(102);
            Assert.DoesNotContain(ggGHUtil.gModels, m => m.cqg == 102);
        }

        [Fact]
        public void LicenceChecksRefuse()
        {
            Fresh(103);
            Assert.Throws<Exception>(() => ggGHUtil.allocateNode(Point3d.Origin, null, 1, 0.01, true));
            Assert.Throws<Exception>(() => ggGHUtil.allocatePoint(Point3d.Origin, null, 1, 0.01));
            Assert.Throws<Exception>(() => ggGHUtil.allocateLine(0, 0, Point3d.Origin, new Point3d(1, 0, 0), null, new LineAttributes(1, 1)));
            Assert.Throws<Exception>(() => ggGHUtil.TransformNode(null, 1, Transform.Identity, 0.01));
        }

        [Fact]
        public void NodesMergeWithinToleranceAndTakeLowestFreeId()
        {
            StructRegistry r = Fresh(104);
            bool added;
            int lo = 1;
            SAPNode a = r.cto(new Point3d(0, 0, 0), ref lo, 0.01, out added);
            Assert.True(added);
            lo = 1;
            Assert.Same(a, r.cto(new Point3d(0.005, 0, 0), ref lo, 0.01, out added));
            Assert.False(added);
            lo = 1;
            Assert.NotSame(a, r.cto(new Point3d(0.005, 0, 0), ref lo, -1, out added));
            Assert.Equal(2, lo);
            lo = 5;
            Assert.Equal(5, r.ctn(new Point3d(9, 0, 0), ref lo, out added).cxb);
            r.csb.cgw(2);
            lo = 1;
            Assert.Equal(2, r.cto(new Point3d(7, 0, 0), ref lo, 0.01, out added).cxb);
            Assert.Same(a, ggGHUtil.RetrieveNode(a.cxb));
            Assert.Same(a, ggGHUtil.Node(a.cxb));
            IStructNode copy = ggGHUtil.duplicateNode(a);
            Assert.NotSame(a, copy);
            Assert.Equal(a.Point, copy.Point);
        }

        [Fact]
        public void NodeUsedByTwoLinesGoesWithTheSecond()
        {
            StructRegistry r = Fresh(105);
            bool added;
            int lo = 1;
            SAPNode mid = r.ctn(new Point3d(1, 0, 0), ref lo, out added);
            SAPNode[] ends = { r.ctn(Point3d.Origin, ref lo, out added), r.ctn(new Point3d(2, 0, 0), ref lo, out added) };
            for (int i = 0; i < 2; i++)
            {
                StructLine l = new StructLine(i + 1) { cms = new[] { mid.cxb, ends[i].cxb } };
                mid.cnt++; ends[i].cnt++;
                r.ctz(l);
            }
            Assert.Same(r.csc[1], mid.cnx(ends[0].cxb));
            Assert.NotSame(r.csc[1], ggGHUtil.duplicateLine(r.csc[1]));
            ggGHUtil.releaseCurve(1);
            Assert.Same(mid, r.csb[mid.cxb]);
            Assert.Null(r.csb[ends[0].cxb]);
            ggGHUtil.releaseCurve(2);
            Assert.Null(r.csb[mid.cxb]);
            SAPNode n = r.ctn(new Point3d(5, 0, 0), ref lo, out added);
            n.cnt = 1;
            ggGHUtil.releaseNode(n.cxb);
            Assert.Null(r.csb[n.cxb]);
        }

        [Fact]
        public void PointsGoOnlyWhenUnused()
        {
            StructRegistry r = Fresh(106);
            bool added;
            int lo = 1;
            StructNode p = r.ctt(new Point3d(1, 1, 1), ref lo, 0.01, out added);
            Assert.Equal(p.Point, ggGHUtil.duplicatePoint(p).Point);
            p.cns.Add(new StructLine(9));
            ggGHUtil.releasePoint(p.cxb);
            Assert.Same(p, r.csd[p.cxb]);
            p.cns.Clear();
            ggGHUtil.releasePoint(p.cxb);
            Assert.Null(r.csd[p.cxb]);
        }

        [Fact]
        public void BakedNodeIsReplacedAndDeletedWithItsObject()
        {
            StructRegistry r = Fresh(107);
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            bool added;
            int lo = 1;
            SAPNode n = r.ctn(new Point3d(2, 0, 0), ref lo, out added);
            Guid g = ggGHUtil.bakeNode(doc, n);
            int count = doc.Objects.Count;
            Assert.Equal(new Point3d(2, 0, 0), ((Point)doc.Objects.FindId(g).Geometry).Location);
            Assert.NotEqual(g, ggGHUtil.bakeNode(doc, n));
            Assert.Equal(count, doc.Objects.Count);
            ggGHUtil.deleteRhinoStructureElement(doc, n.Guid);
            Assert.Null(r.csb[n.cxb]);
            Assert.Equal(count - 1, doc.Objects.Count);
        }
    }
}
