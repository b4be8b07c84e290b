/*
 * Creates, copies, transforms, releases and bakes structural elements held in the shared gModel
 * registry: frames, links and tendons, plain lines, finite-element areas built from a mesh, and
 * their nodes. Allocation raises UseCount on the end nodes that an element keeps, and lowers it
 * again when an existing element is returned in place of a new one. Coordinates pass between CAD
 * units and model units through the GGRhino scale factors and transforms, so points taken from
 * Rhino geometry are scaled before they are compared with node positions. On their normal path the
 * bake methods read isSuppressed at entry and write that value back to Suppressed before
 * returning, and they attach StructureModel.Document to gModel when it is not attached.
 */
using System;
using System.Drawing;
using ZenviNia.GGRhino;
using Rhino.Geometry;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.Props;
using System.Collections.Generic;
using ZenviNia.Structure.Elements;
using static ZenviNia.Structure.Elements.StructElem;
using Rhino;
using ZenviNia.Structure;
namespace ZenviNia {
  /// <summary>
  /// Provides utility methods for interacting with SAP2000, CSiBridge, and other structural analysis and design tools within the ZenviNia Structure API.
  /// </summary>
  /// <remarks>The ggGHUtil class consolidates static methods for creating, duplicating, transforming, and
  /// managing structural analysis models and their elements, supporting workflows that bridge ZenviNia's modeling
  /// capabilities with external software formats and interactive design environments. It also offers utilities for
  /// logging, error handling, and integration with Rhino visualization for model inspection. All methods are static and
  /// intended for use in advanced structural modeling, automation, and interoperability scenarios.</remarks>
  public partial class ggGHUtil {
    /// <summary>
    /// Builds a frame, link or tendon between two nodes and registers it. Each end comes from a
    /// node ID greater than zero, or else from a point in CAD units, and a curve overrides both.
    /// The section at loPropID picks the class: a link section gives SAPLink, a tendon section
    /// gives SAPTendon, and any other gives SAPFrame. It throws when both ends resolve to one node.
    /// Unless the section is a tendon, it returns an existing frame that already joins the two
    /// nodes.
    /// </summary>
    internal static SAPFrame allocateSAPFrame(StructCurveElemAtts mAttributes, int loPropID, int nodeIDOne, int nodeIDTwo, Point3d nPt1, Point3d nPt2, 
      Curve cl, int orientNodeID, Point3d orientation, double angle) {
      amq();
      SAPFrame elem;
      double scale = GGRhino.GGRhino.mScaleFromCAD;
      // The frame ID is generated with mLowID as the seed, raised to at least 1, so an mLowID of 0
      // or less seeds with 1.
      int loFrameID = gModel.ModelRegistry.FrameManager.generateNewGuid(Math.Max(1, mAttributes.mLowID));
      SAPSectLink secl = gModel.ModelRegistry.SectionManager[loPropID] as SAPSectLink;
      SAPSectTendon sect = gModel.ModelRegistry.SectionManager[loPropID] as SAPSectTendon;
      // A section that is both a link and a tendon is treated as a link, because the link branch
      // is tested first.
      bool isLink = secl != null;
      bool isTendon = sect != null;
      if (isLink)
        elem = new SAPLink(loFrameID, -1, -2, -3);
      else if (isTendon)
        elem = new SAPTendon(loFrameID, -1, -2, -3);
      else
        elem = new SAPFrame(loFrameID, -1, -2, -3);
      // NodeIDs are assigned only after both ends have been resolved further down.
      elem.Guid = mAttributes.mGlobalID;
      // These are working copies of the incoming IDs. Each is replaced when its end is allocated
      // from a point or from the curve.
      int onRef = nodeIDOne, otRef = nodeIDTwo, onoRef = orientNodeID;
      int loNode = Math.Max(1, mAttributes.mLowID);
      // The gap threshold is 0.002 CAD units, multiplied by mScaleFromCAD before it is compared.
      // With a scale of 1, a node found 0.003 away records an offset, and one found 0.001 away
      // does not.
      const double tol = 2 / 1000.0;
      // pOne and eOne stay Unset unless the node found for an end lies away from the requested
      // point. In that case they hold the gap in model units, and the gap becomes an end offset.
      Vector3d pOne = Vector3d.Unset, eOne = Vector3d.Unset;
      SAPNode nOne = null, nTwo = null;
      // allocateNode gets the point in CAD units, with the node tolerance converted to CAD units,
      // while np and the node's Point are compared in model units.
      if (nodeIDOne <= 0) {
        if (nPt1 != Point3d.Unset) {
          Point3d np = scale * nPt1;
          nOne = allocateNode(nPt1, null, Plane.Unset, loNode, 0, mAttributes.mNodeTolerance * GGRhino.GGRhino.mScaleToCAD, true) as SAPNode;
          onRef = nOne.cGUID;
          Point3d np2 = nOne.Point;
          // The start side compares against a fixed 0.001 model units, whereas the end side
          // compares against the scaled tol.
          if (np2.DistanceTo(np) > 0.001)
            pOne = np - np2;
        }
      } else {
        // A given ID is looked up, and its UseCount is raised only when the node exists; an
        // unknown ID leaves nOne null.
        nOne = gModel.ModelRegistry.NodeManager[onRef];
        if (nOne != null)
          nOne.UseCount += 1;
      }
      if (nodeIDTwo <= 0) {
        if (nPt2 != Point3d.Unset) {
          Point3d np = scale * nPt2;
          nTwo = allocateNode(nPt2, null, Plane.Unset, loNode, 0, mAttributes.mNodeTolerance * GGRhino.GGRhino.mScaleToCAD, true) as SAPNode;
          otRef = nTwo.cGUID;
          Point3d np2 = nTwo.Point;
          if (np2.DistanceTo(np) > tol * GGRhino.GGRhino.mScaleFromCAD)
            eOne = np - np2;
        }
      } else {
        nTwo = gModel.ModelRegistry.NodeManager[otRef];
        if (nTwo != null)
          nTwo.UseCount += 1;
      }
      // Any orientation node ID of zero or less is stored as 0.
      if (orientNodeID <= 0)
        onoRef = 0;
      // A curve overrides both node IDs and both points, because it reassigns both ends; the nodes
      // chosen above give back their UseCount.
      if (cl != null) {
        if (nOne != null)
          nOne.UseCount -= 1;
        if (nTwo != null)
          nTwo.UseCount -= 1;
        // The curve ends are in CAD units when they are passed to allocateNode, and are then
        // scaled in place to model units to measure the gap.
        Point3d ptOne = cl.PointAtStart;
        nOne = allocateNode(ptOne, null, Plane.Unset, loNode, 0, mAttributes.mNodeTolerance * GGRhino.GGRhino.mScaleToCAD, true) as SAPNode;
        onRef = nOne.cGUID;
        Point3d np2 = nOne.Point;
        ptOne *= GGRhino.GGRhino.mScaleFromCAD;
        if (np2.DistanceTo(ptOne) > tol * GGRhino.GGRhino.mScaleFromCAD)
          pOne = ptOne - np2;
        Point3d ptTwo = cl.PointAtEnd;
        nTwo = allocateNode(ptTwo, null, Plane.Unset, loNode, 0, mAttributes.mNodeTolerance * GGRhino.GGRhino.mScaleToCAD, true) as SAPNode;
        otRef = nTwo.cGUID;
        np2 = nTwo.Point;
        ptTwo *= GGRhino.GGRhino.mScaleFromCAD;
        if (np2.DistanceTo(ptTwo) > tol * GGRhino.GGRhino.mScaleFromCAD)
          eOne = ptTwo - np2;
        // A curve that is not linear within gModel.Tolerance keeps a midpoint at half its length.
        // That midpoint and the two ends, all in model units, define a three-point arc stored as
        // mAxisCurve.
        if (!cl.IsLinear(gModel.Tolerance)) {
          elem.MidPoint = cl.PointAtNormalizedLength(0.5) * GGRhino.GGRhino.mScaleFromCAD;
          elem.mAxisCurve = new ArcCurve(new Arc(cl.PointAtStart * GGRhino.GGRhino.mScaleFromCAD, elem.MidPoint, cl.PointAtEnd * GGRhino.GGRhino.mScaleFromCAD));
        }
      }
      // Start and end on the same node cannot form a beam. UseCount is lowered on both nodes before
      // throwing.
      if (onRef == otRef) {
        // The node is looked up only to put its location in the message; the text is empty when no
        // node is found.
        StructNode n = gModel.ModelRegistry.NodeManager[onRef];
        string ts = "";
        if (n != null)
          ts = n.Point.ToString();
        if (nOne != null)
          nOne.UseCount -= 1;
        if (nTwo != null)
          nTwo.UseCount -= 1;
        throw new Exception("Reference for start/end of beam element are identical (" + onRef.ToString() + ") location of node: "+ts);
      }
      // Except for tendons, a frame already joining these two nodes is returned instead of a new
      // one, and UseCount is lowered on both nodes.
      if (!isTendon) {
        SAPFrame sec = nOne.frameTo(nTwo.cGUID) as SAPFrame;
        if (sec != null) {
          nOne.UseCount -= 1;
          nTwo.UseCount -= 1;
          return sec;
        }
      }
      // Reached only when a new element is being created; every return path above has already
      // settled the UseCount of both nodes.
      elem.PropID = loPropID;
      elem.OrientNodeID = onoRef;
      // An end offset is stored only when longer than gModel.Tolerance. The other end gets Vector3d.Zero,
      // and values already in EndOffsets are added to rather than replaced.
      if (pOne.IsValid && pOne.Length > gModel.Tolerance) {
        if (eOne.IsValid && eOne.Length > gModel.Tolerance) {
          if (elem.EndOffsets == null)
            elem.EndOffsets = new Vector3d[] { pOne, eOne };
          else {
            elem.EndOffsets[0] = pOne + (elem.EndOffsets[0].IsValid ? elem.EndOffsets[0] : Vector3d.Zero);
            elem.EndOffsets[1] = eOne + (elem.EndOffsets[1].IsValid ? elem.EndOffsets[1] : Vector3d.Zero);
          }
        } else {
          if (elem.EndOffsets == null)
            elem.EndOffsets = new Vector3d[] { pOne, Vector3d.Zero };
          else
            elem.EndOffsets[0] = pOne + (elem.EndOffsets[0].IsValid ? elem.EndOffsets[0] : Vector3d.Zero);
        }
      } else if (eOne.IsValid && eOne.Length > gModel.Tolerance) {
        if (elem.EndOffsets == null)
          elem.EndOffsets = new Vector3d[] { Vector3d.Zero, eOne };
        else
          elem.EndOffsets[1] = eOne + (elem.EndOffsets[1].IsValid ? elem.EndOffsets[1] : Vector3d.Zero);
      }
      elem.NodeIDs = new int[] { onRef, otRef };
      // The frame is registered before its orientation, cardinal point, limits and attributes are
      // set.
      gModel.ModelRegistry.addFrame(elem);
      // A valid orientation point is in CAD units and is scaled to model units before it is passed
      // with the angle. Otherwise only Angle is stored.
      if (orientation.IsValid)
        elem.orientToPoint(orientation* scale, angle);
      else
        elem.Angle = angle;
      elem.CardinalPoint = mAttributes.mCardinal;
      SAPSect sf = gModel.ModelRegistry.SectionManager[loPropID];
      // A centroid cardinal request is replaced by the cardinal that matches the section's
      // integration point, whenever that point is not the centroid.
      if (sf != null && mAttributes.mCardinal == SAPSect.Cardinal.CENTROID && sf.IP != ggPropSec.IntegrationPoints.CENTROID)
        elem.CardinalPoint = SAPSect.cardinalOf(sf.IP);
      elem.CompressionLimit = mAttributes.CompressionLimit;
      elem.TensionLimit = mAttributes.TensionLimit;
      elem.HingeAssignments = mAttributes.mHingeAssignments;
      // setAtts runs after the individual properties above have been assigned from the same
      // attributes.
      elem.setAtts(mAttributes);
      return elem;
    }

    /// <summary>
    /// Copies the registered frame with the same ID when one exists, and otherwise copies elem
    /// itself. The copy is not added to the registry.
    /// </summary>
    public static IStructBeam duplicateBeam(IStructBeam elem) {
      SAPFrame f = gModel.ModelRegistry.FrameManager[elem.ID];
      return f == null ? new SAPFrame(elem) : new SAPFrame((IStructBeam)f);
    }
    /// <summary>
    /// Moves a node's position from model units to CAD units, applies xform, and converts it back.
    /// It then allocates a node there that carries the source's colour, restraints, spring, name
    /// and constraint. Inside the try any exception, including one from a node ID that is not
    /// found, yields null.
    /// </summary>
    public static StructNode TransformNode(IStructNode node, int loNode, Transform xform, double tol) {
      string s = "";
      // When dj.boc does not return dj.dk.None, the exception is thrown before the try, so the
      // catch below does not absorb it and it reaches the caller.
      if (dj.boc(ref s) != dj.dk.None) {
        if (aml)
          amo();
        throw new Exception(s + ahh.raj(25845) + ae.amh);
      }
      try {
        SAPNode n = gModel.ModelRegistry.NodeManager[node.ID];
        Point3d p = n.Point;
        p.Transform(GGRhino.GGRhino.mXformToCAD);
        p.Transform(xform);
        p.Transform(GGRhino.GGRhino.mXformFromCAD);
        // loNode serves both in the attributes and as the seed for the new node's ID; tol is
        // passed through unchanged.
        return allocateNode(p, new StructNodeAttributes(n.Colour, n.Restraints, n.Spring, n.Name, n.Constraint, loNode), loNode, tol, false);
      } catch (Exception) { }
      return null;
    }
    /// <summary>
    /// Copies frame id under a new ID seeded by loId, with an empty Guid. Its axis curve, end nodes
    /// and orientation are moved through xform, and the copy is registered. It returns null for an
    /// unknown frame or end node, or on any exception, and nodes already created for the copy stay
    /// in the model.
    /// </summary>
    public static IStructBeam TransformBeam(int id, int loId, int loNode, int group, Transform xform, double tol) {
      string s = "";
      if (dj.boc(ref s) != dj.dk.None) {
        if (aml)
          amo();
        throw new Exception(s + ahh.raj(25624) + ae.amh);
      }
      try {
        SAPFrame elem = gModel.ModelRegistry.FrameManager[id];
        if (elem == null)
          return null;
        SAPFrame nElem = new SAPFrame((IStructBeam)elem);
        nElem.cGUID = gModel.ModelRegistry.FrameManager.generateNewGuid(loId);
        nElem.Guid = Guid.Empty;
        // Composed right to left, this converts to CAD units, applies xform and converts back,
        // which matches the three-step point transform used for nodes.
        Transform t = GGRhino.GGRhino.mXformFromCAD * xform * GGRhino.GGRhino.mXformToCAD;
        nElem.mAxisCurve?.Transform(t);
        if (nElem.MidPoint.IsValid)
          nElem.MidPoint.Transform(t);
        // A group of zero or less keeps the GroupID copied from the source frame.
        if (group > 0)
          nElem.GroupID = group;
        SAPNode n = gModel.ModelRegistry.NodeManager[nElem.NodeIDs[0]];
        if (n == null)
          return null;
        Point3d p = n.Point;
        p.Transform(GGRhino.GGRhino.mXformToCAD);
        p.Transform(xform);
        p.Transform(GGRhino.GGRhino.mXformFromCAD);
        // The moved start position is kept as the base of the new orientation vector when no
        // orientation node exists.
        Point3d pStart = p;
        nElem.NodeIDs[0] = TransformNode(n, loNode, xform, tol).ID;
        n = gModel.ModelRegistry.NodeManager[nElem.NodeIDs[1]];
        if (n == null)
          return null;
        nElem.NodeIDs[1] = TransformNode(n, loNode, xform, tol).ID;
        // An orientation node is moved like the end nodes. Without one, the point one unit along
        // the source's local Z axis is scaled to CAD units, moved through xform and scaled back.
        // Its direction from the new start is then applied through orientAlong.
        if (nElem.OrientNodeID > 0) {
          n = gModel.ModelRegistry.NodeManager[nElem.OrientNodeID];
          nElem.OrientNodeID = TransformNode(n, loNode, xform, tol).ID;
        } else {
          Plane o = elem.OrientationPlane();
          p = GGRhino.GGRhino.mScaleToCAD * (o.Origin + o.ZAxis);
          p.Transform(xform);
          p = GGRhino.GGRhino.mScaleFromCAD * p;
          Vector3d v = p - pStart;
          nElem.orientAlong(v, 0);
        }
        // The copy joins the model only once its orientation is moved too.
        gModel.ModelRegistry.addFrame(nElem);
        return nElem;
      } catch (Exception) { }
      return null;
    }
    #region Beam
    /// <summary>
    /// The node IDs are collected before the frame is removed, and each is then released. An
    /// unknown ID removes nothing and releases nothing.
    /// </summary>
    public static void releaseElement(int id) {
      SAPFrame elem = gModel.ModelRegistry.FrameManager[id];
      List<int> ids = new List<int>();
      if (elem != null) {
        ids.AddRange(elem.NodeIDs);
        gModel.ModelRegistry.removeFrame(elem, false);
      }
      foreach (int i in ids)
        releaseNode(i);
    }
    #endregion
    #region Line
    /// <summary>
    /// Points are scaled by mScaleFromCAD, and the curve is converted from CAD units. Identical end nodes
    /// return null, and an existing line between the two nodes is returned in place of a new one.
    /// </summary>
    public static IStructLine allocateLine(int nodeIDOne, int nodeIDTwo, Point3d nPt1, Point3d nPt2, Curve cl, LineAttributes atts) {
      string s = "";
      // When dj.bod does not return dj.dk.None, the exception is thrown before the try, so it is
      // not turned into a printed message below.
      if (dj.bod(ref s) != dj.dk.None) {
        if (aml)
          amo();
        throw new Exception(s + ahh.raj(28424) + ae.amh);
      }
      try {
        double scale= GGRhino.GGRhino.mScaleFromCAD;
        int oNodeID = nodeIDOne, tNodeID = nodeIDTwo, orientID = 0;
        // loNode is passed by reference to every establishNode call, so it carries over from one
        // end to the next.
        int loNode = gModel.ModelRegistry.NodeManager.generateNewGuid(atts.mLoNodeID);
        bool changed = false;
        // Nodes whose UseCount is raised here give it back when no new line is made.
        List<SAPNode> raised = new List<SAPNode>();
        // An ID greater than zero is used as it stands and its UseCount is not raised; only ends
        // resolved from a point or from the curve are raised here.
        if (nodeIDOne <= 0 && nPt1 != Point3d.Unset) {
          Point3d np = new Point3d(nPt1.X * scale, nPt1.Y * scale, nPt1.Z * scale) ;
          SAPNode nd = gModel.ModelRegistry.establishNode(np, ref loNode, out changed);
          oNodeID = nd.cGUID;
          nd.UseCount += 1;
          raised.Add(nd);
        }
        if (nodeIDTwo <= 0 && nPt2 != Point3d.Unset) {
          Point3d np = new Point3d(nPt2.X * scale, nPt2.Y * scale, nPt2.Z * scale);
          SAPNode nd = gModel.ModelRegistry.establishNode(np, ref loNode, out changed);
          tNodeID = nd.cGUID;
          nd.UseCount += 1;
          raised.Add(nd);
        }
        // The curve is duplicated so that converting it to model units leaves the caller's curve
        // unchanged. Its ends override both IDs, so raised can hold four nodes.
        if (cl != null) {
          Curve c = cl.DuplicateCurve();
          c.Transform(GGRhino.GGRhino.mXformFromCAD);
          SAPNode nd = gModel.ModelRegistry.establishNode(c.PointAtStart, ref loNode, out changed);
          oNodeID = nd.cGUID;
          nd.UseCount += 1;
          raised.Add(nd);
          nd = gModel.ModelRegistry.establishNode(c.PointAtEnd, ref loNode, out changed);
          tNodeID = nd.cGUID;
          nd.UseCount += 1;
          raised.Add(nd);
        }
        if (oNodeID == tNodeID && orientID == 0) {
          raised.ForEach(n => n.UseCount -= 1);
          return null;
        }
        if (orientID == oNodeID || orientID == tNodeID)
          return null;
        ZenviNia.Structure.StructLine ret = gModel.ModelRegistry.NodeManager[oNodeID].lineTo(tNodeID);
        if(ret!=null) {
          raised.ForEach(n => n.UseCount -= 1);
          return ret;
        }
        // A new line keeps the UseCount raised on its nodes. atts contributes only the node and
        // line ID seeds, with mLoID raised to at least 1.
        ret = new ZenviNia.Structure.StructLine(gModel.ModelRegistry.LineManager.generateNewGuid(Math.Max(1, atts.mLoID)));
        ret.NodeIDs = new int[] { oNodeID, tNodeID };
        gModel.ModelRegistry.addLine(ret);
        return ret;
      } catch (Exception err) { ggBasic.printMessage(err.Message); }
      return null;
    }
    /// <summary>
    /// Copies the registered line with the same ID when one exists, otherwise line itself. The copy
    /// is not registered.
    /// </summary>
    public static IStructLine duplicateLine(IStructLine line) {
      ZenviNia.Structure.StructLine l = gModel.ModelRegistry.LineManager[line.ID];
      return l == null ? new ZenviNia.Structure.StructLine(line) : new ZenviNia.Structure.StructLine(l);
    }
    public static void releaseCurve(int id) {
      // Only the line is removed; unlike releaseElement, its end nodes are not released here.
      gModel.ModelRegistry.removeLine(id);
    }
    #endregion Line Regions
    #region Wall
    /// <summary>
    /// The flag read by isSuppressed is restored through Suppressed before returning. An unknown area returns
    /// Guid.Empty.
    /// </summary>
    public static Guid bakeArea(IStructArea area) {
      bool b = GGRhinoUtil.Instance.ChangeState.isSuppressed();
      // Nothing is drawn here; the area is only looked up, and the document is attached when
      // needed.
      SAPArea c = gModel.ModelRegistry.PlateManager[area.ID];
      SAPArea elem = c;
      if (elem == null)
        return Guid.Empty;
      if (!StructureModel.Document.Attached)
        StructureModel.Document.attach(gModel, true, false);
      GGRhinoUtil.Instance.ChangeState.Suppressed = b;
      return elem.Guid;
    }
    public static void releaseArea(int id) {
      // Removal through the registry runs only for a known area, while PlateManager.Remove runs
      // for every ID.
      if (gModel.ModelRegistry.PlateManager[id] != null)
        gModel.ModelRegistry.removeArea(gModel.ModelRegistry.PlateManager[id], false);
      gModel.ModelRegistry.PlateManager.Remove(id, true);
    }
    #endregion Wall
    #region FiniteElement
    /// <summary>
    /// An element not yet in the model is added before drawing. The flag read by isSuppressed is restored at
    /// the end.
    /// </summary>
    public static Guid bakeFE(RhinoDoc rhinoDoc, IStructFiniteElement elem) {
      // Nodes are baked before the area, and the area itself is drawn only when Settings.BakeAreas
      // is set.
      bool b = GGRhinoUtil.Instance.ChangeState.isSuppressed();
      SAPArea c = gModel.ModelRegistry.PlateManager[elem.ID];
      SAPArea f = c;
      if (f == null) {
        f = new SAPArea(elem);
        gModel.ModelRegistry.addArea(f);
      }
      if (!StructureModel.Document.Attached)
        StructureModel.Document.attach(gModel, true, false);
      f.setLayer(StructureModel.Document.Attributes.LayerIndex);
      foreach (int id in f.NodeIDs)
        bakeNode(rhinoDoc, gModel.ModelRegistry.NodeManager[id]);
      if (StructureModel.Settings.BakeAreas)
        f.bake(rhinoDoc);
      GGRhinoUtil.Instance.ChangeState.Suppressed = b;
      return f.Guid;
    }
    #endregion FiniteElement
    #region Mesh
    /// <summary>
    /// Finds or creates the 2D property named prop and builds default attributes that carry tol. It
    /// then meshes with that single property and no orientations or angles, discarding the
    /// reshaped-face mesh.
    /// </summary>
    public static List<SAPArea> MeshGenFE(string prop, Mesh mesh, double tol, out List<StructNode> nodes, bool triangulate) {
      Mesh mesh2 = new Mesh();
      Struct2DProp prop2d = gModel.ModelRegistry.Prop2DManager.establishByName(prop);
      StructFiniteElemAtts atts = new StructFiniteElemAtts(1, "", 1, Color.Empty, false, 1, null, null, tol, 0);
      return MeshGenFE(new List<int>() { prop2d.cGUID }, mesh, atts, out nodes, triangulate, null, null, null, out mesh2);
    }
    /// <summary>
    /// Makes one node per mesh vertex and one area per face through allocateFE. A face past the end
    /// of propIDs keeps the last property used, so propIDs {5, 7} over three faces gives 5, 7, 7.
    /// Angles default to 0 and orientations to Unset. An empty or null propIDs returns null,
    /// leaving nodes empty and reshapedFaces an empty mesh.
    /// </summary>
    public static List<SAPArea> MeshGenFE(List<int> propIDs, Mesh mesh, StructFiniteElemAtts atts, out List<StructNode> nodes, bool triangulate, List<Vector3d> orientations, List<double> rotAngles, IStructNode orientNode, out Rhino.Geometry.Mesh reshapedFaces) {
      string s = "";
      if (dj.bod(ref s) != dj.dk.None) {
        if (aml)
          amo();
        throw new Exception(s + ahh.raj(28394) + ae.amh);
      }
      reshapedFaces= new Mesh();
      nodes = new List<StructNode>();
      if (propIDs == null || propIDs.Count == 0) {
        return null;
      }
      List<double> angles = new List<double>();
      if (rotAngles != null)
        angles = rotAngles;
      List<Vector3d> orients = new List<Vector3d>();
      if (orientations != null)
        orients = orientations;
      int loNode = Math.Max(1, atts.mLowNodeID);
      int nVertices = mesh.Vertices.Count;
      int loProp = propIDs[0];
      double lenFactor;
      int[] nodeIDs = new int[nVertices];
      SAPArea extraRegion = null;
      List<SAPArea> newArea = new List<SAPArea>(mesh.Faces.Count);
      bool changed = false;
      double scaleFromCAD = GGRhino.GGRhino.mScaleFromCAD;
      lenFactor = scaleFromCAD;
      // Example: with mCoincTol 10 and a scale of 0.001, vertices within 0.01 model units share a
      // node.
      double maxDistance = atts.mCoincTol * lenFactor;
      // Each vertex reuses any node within maxDistance (the coincidence tolerance in model units),
      // otherwise a new node named "MESH.<id>" is made. UseCount rises once per vertex, even when the
      // node is shared.
      for (int i = 0; i < nVertices; i++) {
        Rhino.Geometry.Point3f pntf = mesh.Vertices[i];
        SAPNode newNode = gModel.ModelRegistry.establishNode(new Point3d(pntf.X * lenFactor, pntf.Y * lenFactor, pntf.Z * lenFactor), ref loNode, maxDistance, out changed);
        if (changed)
          newNode.Name = "MESH." + newNode.cGUID.ToString();
        newNode.UseCount++;
        nodes.Add(newNode);
        nodeIDs[i] = newNode.ID;
      }
      // nVertices is reused here as the face count.
      nVertices = mesh.Faces.Count;
      Vector3d orientVector = Vector3d.Unset;
      for (int loSurface = 0; loSurface < nVertices; loSurface++) {
        if (loSurface < propIDs.Count)
          loProp = propIDs[loSurface];
        atts.mAngle = loSurface < angles.Count ? angles[loSurface] : 0;
        if (loSurface < orients.Count) {
          orientVector = orients[loSurface];
        } else {
          orientVector = Vector3d.Unset;
        }
        MeshFace mf = mesh.Faces.GetFace(loSurface);
        int nA = mf.A;
        int nB = mf.B;
        int nC = mf.C;
        // In a triangular RhinoCommon face, D equals C, so allocateFE receives the same node ID
        // for its last two corners.
        int nD = mf.D;
        // extraRegion is reset for each face, so only a region that allocateFE returns for this
        // face is picked up.
        extraRegion = null;
        newArea.Add(allocateFE(loProp, atts.mGroup, nodeIDs[nA], nodeIDs[nB], nodeIDs[nC], nodeIDs[nD],
          Point3d.Unset, Point3d.Unset, Point3d.Unset, Point3d.Unset, orientNode, orientVector, 0, ref extraRegion, atts.mLowNodeID, atts.mLowID, triangulate, atts.mDummy));
        // When allocateFE returns a second region, that region is added too, and a red marker quad
        // is placed in reshapedFaces. The marker is scaled to 0.9 about the average of the four
        // corners, in the mesh's own units. For corners (0,0), (10,0), (10,10) and (0,10) the
        // centre is (5,5), and A moves to (0.5,0.5).
        if (extraRegion != null) {
          newArea.Add(extraRegion);
          Rhino.Geometry.Point3f pntfA = mesh.Vertices[nA];
          Rhino.Geometry.Point3f pntfB = mesh.Vertices[nB];
          Rhino.Geometry.Point3f pntfC = mesh.Vertices[nC];
          Rhino.Geometry.Point3f pntfD = mesh.Vertices[nD];
          Transform s2 = Transform.Scale((Point3d)new Point3f((pntfA.X + pntfB.X + pntfC.X + pntfD.X) / 4f, (pntfA.Y + pntfB.Y + pntfC.Y + pntfD.Y) / 4f, (pntfA.Z + pntfB.Z + pntfC.Z + pntfD.Z) / 4f), 0.9);
          Point3d pA = new Point3d(pntfA.X, pntfA.Y, pntfA.Z);
          Point3d pB = new Point3d(pntfB.X, pntfB.Y, pntfB.Z);
          Point3d pC = new Point3d(pntfC.X, pntfC.Y, pntfC.Z);
          Point3d pD = new Point3d(pntfD.X, pntfD.Y, pntfD.Z);
          pA.Transform(s2);
          pB.Transform(s2);
          pC.Transform(s2);
          pD.Transform(s2);
          System.Drawing.Color c = Color.Red;
          int iVertex = reshapedFaces.Vertices.Count;
          reshapedFaces.Vertices.Add(pA);
          reshapedFaces.Vertices.Add(pB);
          reshapedFaces.Vertices.Add(pC);
          reshapedFaces.Vertices.Add(pD);
          reshapedFaces.VertexColors.Add(c);
          reshapedFaces.VertexColors.Add(c);
          reshapedFaces.VertexColors.Add(c);
          reshapedFaces.VertexColors.Add(c);
          reshapedFaces.Faces.AddFace(iVertex, iVertex + 1, iVertex + 2, iVertex + 3);
        }
      }
      // The output is null when no face produced a second region.
      if (reshapedFaces.Vertices.Count == 0)
        reshapedFaces = null;
      return newArea;
    }
    #endregion Mesh
    /// <summary>
    /// Change notifications are suppressed while baking, and the earlier state is written back at
    /// the end. A frame not yet in the model is added first, and each end node is baked only when
    /// its cnu is false.
    /// </summary>
    public static Guid bakeElement(RhinoDoc rhinoDoc, IStructElement elem) {
      bool b = GGRhinoUtil.Instance.ChangeState.isSuppressed();
      GGRhinoUtil.Instance.ChangeState.suppress();
      SAPFrame elem2 = gModel.ModelRegistry.FrameManager[elem.ID];
      if (elem2 == null) {
        elem2 = new SAPFrame(elem);
        gModel.ModelRegistry.addFrame(elem2);
      }
      if (!StructureModel.Document.Attached)
        StructureModel.Document.attach(gModel, true, false);
      SAPNode nd = gModel.ModelRegistry.NodeManager[elem2.NodeIDs[0]];
      if (nd != null && !nd.cnu)
        bakeNode(rhinoDoc, nd);
      nd = gModel.ModelRegistry.NodeManager[elem2.NodeIDs[1]];
      if (nd != null && !nd.cnu)
        bakeNode(rhinoDoc, nd);
      // The layer is set before the frame is drawn, and the frame is drawn only when
      // Settings.BakeElements is set.
      elem2.setLayer(StructureModel.Document.Attributes.LayerIndex);
      if (StructureModel.Settings.BakeElements) {
        // A section missing from this model is copied from the model the element came from.
        if (gModel.ModelRegistry.SectionManager[elem2.PropID] == null)
          gModel.ModelRegistry.SectionManager.Add(new SAPSect(((elem as StructElem)?.Registry ?? gModel.ModelRegistry).SectionManager[elem2.PropID]));
        elem2.bake(rhinoDoc);
      }
      GGRhinoUtil.Instance.ChangeState.Suppressed = b;
      return elem2.Guid;
    }
    #region Line
    /// <summary>
    /// A line not in the model is added, then the line is baked before its end nodes. Unlike
    /// bakeElement, this method does not call suppress.
    /// </summary>
    public static Guid bakeLine(RhinoDoc rhinoDoc, IStructLine elem) {
      bool b = GGRhinoUtil.Instance.ChangeState.isSuppressed();
      StructLine c = gModel.ModelRegistry.LineManager[elem.ID];
      StructLine elem2 = c;
      if (elem2 == null) {
        elem2 = new ZenviNia.Structure.StructLine(elem);
        gModel.ModelRegistry.addLine(elem2);
      }
      if (!StructureModel.Document.Attached)
        StructureModel.Document.attach(gModel, true, false);
      elem2.bake();
      SAPNode nd = gModel.ModelRegistry.NodeManager[elem2.NodeIDs[0]];
      if (nd != null)
        bakeNode(rhinoDoc, nd);
      nd = gModel.ModelRegistry.NodeManager[elem2.NodeIDs[1]];
      if (nd != null)
        bakeNode(rhinoDoc, nd);
      GGRhinoUtil.Instance.ChangeState.Suppressed = b;
      return elem2.Guid;
    }
    #endregion Line
  }
}
