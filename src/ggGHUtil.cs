using ZenviNia.Structure;
using System;
using System.Collections.Generic;
using Elements = ZenviNia.Structure.Elements;
using Props = ZenviNia.Structure.Props;
using SAP = ZenviNia.Structure.SAP;
using StructLists = ZenviNia.Structure.StructLists;
using StructLoads = ZenviNia.Structure.StructLoads;
//ggGrasshopperUtilities
namespace ZenviNia {
  /// <summary>
  /// Utility functions primarily intended for exporting the API to other languages
  /// Many of these functions work on the currently active DB
  /// </summary>
  public partial class ggGHUtil {
    private static bool gInform = false;
    internal static List<StructureAnalysisModel> gModels = new List<StructureAnalysisModel>();
    /// <summary>
    /// the currently active structure model
    /// </summary>
    internal static StructureAnalysisModel gModel;

    private static double gScaleModelToCurrent;
    private static StructureAnalysisModel.UNITS _Units;
    private static void displayLicense() {
      gInform = false;
      if (j.aia.bSuppressLicense)
        return;
      System.Windows.Forms.MessageBox.Show(ahh.raj(29392) + ae.amh + ahh.raj(29166), ahh.raj(28929), System.Windows.Forms.MessageBoxButtons.OK);
    }
    public static bool LicenseSuppression {
      get { return j.aia.bSuppressLicense; }
      set { j.aia.bSuppressLicense = value; }
    }
    /// <summary>
    /// Change the currently active DB, intended to allow the library to manage multiple structural model simulateneously
    /// </summary>
    public static void changeDatabase(UInt64 id) {
      // Reuses an existing model with this id; only when none matches is a new model created with
      // the current units and added to the list, so repeated calls never duplicate an id.
      for (int i = 0; i < gModels.Count; i++)
        if (gModels[i].DatabaseID == id) {
          gModel = gModels[i];
          return;
        }
      gModel = new StructureAnalysisModel();
      gModel.bxu = true;
      gModel.Units = _Units;
      gModel.DatabaseID = id;
      gModels.Add(gModel);
    }
    /// <summary>
    /// DB with id removed from list
    /// </summary>
    public static void closeDatabase(UInt64 id) {
      for (int i = 0; i < gModels.Count; i++)
        if (gModels[i].DatabaseID == id) {
          // The model is shut down before it is removed from the list. An unknown id does nothing.
          // If the closed model is also gModel, gModel still refers to it afterwards.
          gModels[i].clear(false);
          gModels.RemoveAt(i);
          return;
        }
    }
    private static void checkModelLicense() {
      string mess = "";
      dj.dk c = dj.bod(ref mess);
      // Any state other than checked out fails. The message dialog appears only when gInform is
      // set, and displayLicense clears gInform, so it is shown at most once until gInform is set
      // again.
      if (c != dj.dk.LICENSE_CHECKED_OUT) {
        if (gInform)
          displayLicense();
        throw new System.Exception(mess + ahh.raj(29011) + ae.amh);
      }
    }
    private static void checkMemberLicense() {
      string mess = "";
      dj.dk c = dj.boc(ref mess); if (c != dj.dk.LICENSE_CHECKED_OUT) {
        if (gInform)
          displayLicense();
        throw new System.Exception(mess + ahh.raj(30719) + ae.amh);
      }
    }
    /// <summary>
    /// Return orientation planes for element ids provided
    /// </summary>
    public static List<Rhino.Geometry.Plane> getOrientations(List<int> elements) {
      List<Rhino.Geometry.Plane> result = new List<Rhino.Geometry.Plane>(elements.Count);
      for (int i = 0; i < elements.Count; i++) {
        Elements.StructElem se = gModel.ModelRegistry.FrameManager[elements[i]];
        // Ids with no element give Plane.Unset, so the result always has one entry per input id,
        // in the same order.
        Rhino.Geometry.Plane p = Rhino.Geometry.Plane.Unset;
        if (se != null)
          p = se.OrientationPlane();
        result.Add(p);
      }
      return result;
    }

    /// <summary>
    /// Returns the StructObj objects of the StructureList with the id provided within the active Structure Model
    /// </summary>
    public static List<StructObj> GetListElements(int id) {
      StructLists.StructList sl = gModel.ModelRegistry.ListManager[id];
      if (sl == null) return new List<StructObj>();
      return sl.objects();
    }

    /// <summary>
    /// Decompose current active structure model, save all elements and constraints etc into the lists provided
    /// </summary>
    public static List<List<string>> ModelDecompose(List<StructNode> nodes, List<Elements.IStructBeam> linElems, List<SAP.SAPArea> finElems, List<StructMaterial> mats, List<Props.StructPropSec> sps, List<Props.Struct2DProp> aps, List<StructLists.StructList> lists, List<SAP.SAPLoadPattern> patterns, List<SAP.SAPLoadCase> tasks, List<StructLoads.StructLoadCaseCombination> combinations) {
      return gModel.decompose(nodes, linElems, finElems, mats, sps, aps, lists, patterns, tasks, combinations);
    }

    /// <summary>
    /// Extract a structure model from filepath (SAP file), save all elements and constraints etc into the lists provided
    /// </summary>
    public static void extractModel(string filePath, bool append, List<StructNode> nodes, List<Elements.IStructBeam> linElems, List<SAP.SAPArea> finElems, List<StructMaterial> mats, List<Props.StructPropSec> sps, List<Props.Struct2DProp> aps, List<StructLists.StructList> lists, List<SAP.SAPLoadPattern> patterns, List<SAP.SAPLoadCase> tasks, List<StructLoads.StructLoadCaseCombination> combinations) {
      // When append is true the file is loaded into the active model. Otherwise a fresh model is
      // used, and the active model is left unchanged.
      StructureAnalysisModel sam = append ? gModel : new StructureAnalysisModel();
      // The extension comparison ignores case.
      if (string.Compare(System.IO.Path.GetExtension(filePath), ahh.raj(30533), true) == 0)
        sam.openAndRead(filePath);
      else
        sam.openAndRead(StructObj.STATUS.ACTIVE, filePath);
      sam.decompose(nodes, linElems, finElems, mats, sps, aps, lists, patterns, tasks, combinations);
    }

    /// <summary>
    /// Extract a structure model from an open SAP instance, save all elements and constraints etc into the lists provided
    /// </summary>
    public static void extractModelCOM(List<StructNode> nodes, List<Elements.IStructBeam> linElems, List<SAP.SAPArea> finElems, List<StructMaterial> mats, List<Props.StructPropSec> sps, List<Props.Struct2DProp> aps, List<StructLists.StructList> lists, List<SAP.SAPLoadPattern> patterns, List<SAP.SAPLoadCase> tasks, List<StructLoads.StructLoadCaseCombination> combinations) {
      StructureAnalysisModel sam = new StructureAnalysisModel();
      sam.readSAP(StructObj.STATUS.ACTIVE);
      sam.decompose(nodes, linElems, finElems, mats, sps, aps, lists, patterns, tasks, combinations);
    }

    /// <summary>
    /// Retrieve a node from the current analysis model
    /// </summary>
    public static StructNode RetrieveNode(int index) {
      return gModel.ModelRegistry.NodeManager[index];
    }

    /// <summary>
    /// Convert Structure Model to an Ifc model with default options
    /// </summary>
    public static Ifc.DatabaseIfc ExportToIFC(Ifc.ModelView modelView) {
      return gModel.toIfc(modelView, new StructureAnalysisModel.ConvertToIfcOptions());
    }

    /// <summary>
    /// Convert Structure Model to an Ifc model, write to path with options provided
    /// </summary>
    public static bool ExportToIFC(Ifc.ModelView modelView, string path, StructureAnalysisModel.ConvertToIfcOptions options) {
      Ifc.DatabaseIfc db = gModel.toIfc(modelView, options);
      // An empty path opens a save prompt; cancelling it returns false without writing, though the
      // IFC conversion has already run.
      if (string.IsNullOrEmpty(path)) {
        path = Ifc.UtilityIFC.SeekSavePath();
        if (string.IsNullOrEmpty(path))
          return false;
      }
      return db.WriteFile(path);
    }
    /// <summary>
    /// Convert Structure Model to a DSTV model, write to path provided
    /// </summary>
    public static bool ExportToDSTV(string path) {
      DSTV.DatabaseDSTV db = gModel.toDSTV();
      if (string.IsNullOrEmpty(path)) {
        System.Windows.Forms.SaveFileDialog sfDialog = new System.Windows.Forms.SaveFileDialog();
        sfDialog.Filter = ahh.raj(29892);
        if (sfDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
          return false;
        path = sfDialog.FileName;
      }
      return db.WriteFile(path);
    }
    /// <summary>
    /// Extract a structure model from an Ifc model.  Options can be specified e.g. omit insignificant elements 
    /// append: if true previous model not discarded
    /// log: used to return messages e.g. extraction errors
    /// </summary>
    public static bool ConvertFromIFC(Ifc.DatabaseIfc db, bool append, Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions options, ref string log) {
      if (dj.bod(ref log) != dj.dk.LICENSE_CHECKED_OUT)
        return false;
      StructureAnalysisModel sam = gModel;
      // Both IFC imports set this value to 0.001 before extraction, so the extraction runs with
      // that setting.
      sam.ModelRegistry.MergeTolerance = 0.001;
      // Only a project context can be extracted; any other context leaves a message in log and
      // returns false.
      if (!(db.Context is Ifc.IfcProject proj)) {
        log = ahh.raj(25507);
        return false;
      }
      // Without append the active model is emptied first, and the extraction fills it.
      if (!append)
        sam.clear(false);
      proj.extractStructureAnalysis(sam, options);
      sam.Project.Title = proj.Name;
      sam.Project.SubTitle = proj.LongName;
      return true;
    }

    /// <summary>
    /// Experimental to bake model from IFC
    /// </summary>
    public static bool BakeFromIFC(Ifc.DatabaseIfc db, bool independent, string filePath, Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions options, ref string log) {
      if (dj.bod(ref log) != dj.dk.LICENSE_CHECKED_OUT)
        return false;
      // When independent is false, the model is built from the active model through the
      // constructor, and the active model itself is not used directly.
      StructureAnalysisModel sam = independent ? new StructureAnalysisModel() : new StructureAnalysisModel(gModel);
      sam.ModelRegistry.MergeTolerance = 0.001;
      if (!(db.Context is Ifc.IfcProject proj)) {
        log = ahh.raj(25583);
        return false;
      }
      proj.extractStructureAnalysis(sam, options);
      sam.Project.Title = proj.Name;
      sam.Project.SubTitle = proj.LongName;
      return sam.bakeToSAP(new StructureAnalysisModel.BakeOptions { DocumentPath = filePath });
    }

    public static void bakeVirtual(StructureAnalysisModel.BakeOptions options) {
      ggBasic.printMessage(ahh.raj(25344));
      // Errors from baking or saving are printed, not thrown, so callers get no failure signal.
      try {
        gModel.bakeToSAP(options);
        if (options.SaveModelOnBake)
          gModel.saveSAP(options.DocumentPath);
      } catch (System.Exception e) { ggBasic.printMessage(ahh.raj(25437) + e.Message); }
    }
    /// <summary>
    /// Delete structural element associated with an Rhino element
    /// doc: the Rhino document
    /// uuid: unique ID
    /// </summary>
    public static void deleteRhinoStructureElement(Rhino.RhinoDoc doc, Guid uuid) {
      gModel.ModelRegistry.deleteByGuid(doc, uuid);
    }

    public static void releaseNode(int id) {
      releaseNode(gModel, id);
    }
    public static void releaseNode(StructureAnalysisModel model, int id) {
      // Ids with no node are ignored.
      SAP.SAPNode n = model.ModelRegistry.NodeManager[id];
      if (n != null)
        model.ModelRegistry.releaseNode(n);
    }
    public static IStructNode duplicateNode(IStructNode node) {
      SAP.SAPNode n = gModel.ModelRegistry.NodeManager[node.ID];
      // When the id is not in the model, the copy is built from the caller's node instead.
      if (n == null)
        return new SAP.SAPNode(node);
      return new SAP.SAPNode(n);
    }
    public static Guid bakeNode(Rhino.RhinoDoc rhinoDoc, IStructNode node) {
      // The current suppression state is saved before suppressing changes and restored at the end,
      // so a caller that already suppressed changes keeps that state. An exception from the bake
      // step skips the restore.
      bool changesSuppressed = GGRhinoUtil.Instance.ChangeState.isSuppressed();
      GGRhinoUtil.Instance.ChangeState.suppress();
      // Ensures the shared structure model is set up on the active model before the node is
      // written to the document.
      if (!StructureModel.Document.Attached) {
        StructureModel.Document.attach(gModel, true, false);
      }
      SAP.SAPNode nod = gModel.ModelRegistry.NodeManager[node.ID];
      // A node not yet in the model is added before baking so the returned Guid belongs to a
      // stored node.
      if (nod == null) {
        nod = new SAP.SAPNode(node);
        gModel.ModelRegistry.addNode(nod);
      }
      nod.Point = node.Point;
      nod.bake(rhinoDoc);
      GGRhinoUtil.Instance.ChangeState.Suppressed = changesSuppressed;
      return nod.Guid;
    }
    public static IStructNode Node(int index) {
      return gModel.ModelRegistry.NodeManager[index];
    }
    public static void releaseConstraint(List<int> ids) {
      // Each id is released in the order given; a null list throws.
      foreach (int i in ids)
        gModel.ModelRegistry.ConstraintManager.Remove(i, false);
    }
    public static void releaseConstraint(int id) {
      gModel.ModelRegistry.ConstraintManager.Remove(id, false);
    }

    /// <summary>
    /// Return Structure element based on integer ID 
    /// </summary>
    public static Elements.IStructFiniteElement FE(int index) {
      return gModel.ModelRegistry.PlateManager[index];
    }
    /// <summary>
    /// Convenience function, instantiate or retrieve StructNode at location pt with merge tolerance provided
    /// All coordinates are assumed to be known one unit type a de facto scale factor is applied if scaleToSI is true
    /// </summary>
    public static StructNode allocateNode(Rhino.Geometry.Point3d pt, StructNodeAttributes atts, int loID, double tol, bool scaleToSI) {
      return allocateNode(pt, atts, Rhino.Geometry.Plane.Unset, loID, 0, tol, scaleToSI);
    }
    /// <summary>
    /// Convenience function, instantiate or retrieve StructNode at location pt with parameters provided
    /// All coordinates are assumed to be known one unit type a de facto scale factor is applied if scaleToSI is true
    /// </summary>
    public static StructNode allocateNode(Rhino.Geometry.Point3d pt, StructNodeAttributes atts, Rhino.Geometry.Plane localAxis, int loID, int merge, double tol, bool scaleToSI) {
      StructureAnalysisModel sam = gModel;
      checkMemberLicense();
      // An invalid input point becomes the default Point3d (origin) instead of being scaled. With
      // scaleToSI false the factor is 1, so coordinates pass through unchanged.
      Rhino.Geometry.Point3d p = pt.IsValid ? new Rhino.Geometry.Point3d(pt.X, pt.Y, pt.Z) * (scaleToSI ? ZenviNia.GGRhino.GGRhino.mScaleFromCAD : 1) : default(Rhino.Geometry.Point3d);
      // Owner IDs below 1 are raised to 1, so zero or negative loID values all map to owner 1. The
      // lookup may change lOwner through the ref.
      int lOwner = Math.Max(1, loID);
      bool newOwner = false;
      // Negative tolerance is passed through unscaled as -1; only a non-negative tolerance is
      // multiplied by the CAD-to-SI factor when scaleToSI is true, so the merge search runs in the
      // same units as p.
      SAP.SAPNode n = sam.ModelRegistry.establishNode(p, ref lOwner, tol < 0 ? -1 : tol * (scaleToSI ? ZenviNia.GGRhino.GGRhino.mScaleFromCAD : 1), out newOwner);
      SAP.SAPNode result = n;
      // Incremented for every allocation, including when an existing node at this location is
      // returned, so repeated calls on the same point accumulate.
      n.UseCount++;

      if (atts != null)
        n.applyAttributes(atts);

      // Naming order matters: the numbered form is used first when the model flag is set;
      // otherwise a requested name is used only if no other node already holds it, and a clash
      // prefixes the number so the name stays distinct.
      if (gModel.UpdateTag)
        n.Name = ahh.raj(25218) + n.cGUID.ToString() + (atts != null && !string.IsNullOrEmpty(atts.Name) ? ahh.raj(25274) + atts.Name : "");
      else if (atts != null && !string.IsNullOrEmpty(atts.Name)) {
        SAP.SAPNode nodeByName = gModel.ModelRegistry.NodeManager.getByName(atts.Name);
        // ReferenceEquals lets a node keep its own name when it is found again by location,
        // avoiding a needless numbered prefix.
        if (nodeByName != null && !object.ReferenceEquals(nodeByName, n))
          n.Name = n.cGUID.ToString() + ahh.raj(25274) + atts.Name;
        else
          n.Name = atts.Name;
      } else
        n.Name = n.cGUID.ToString();
      if (localAxis.IsValid)
        n.LocalAxis = localAxis;
      n.Merge = merge;
      // Records whether the caller asked for the negative-tolerance mode so later code can tell it
      // apart from a real tolerance.
      n.NegativeTolerance = tol < 0;
      return result;
    }
    public static void releasePoint(int id) {
      StructNode n = gModel.ModelRegistry.PointManager[id];
      // A point is removed only when both of its reference collections are empty; points still in
      // use are left untouched.
      if (n != null && n.ConnectedElements.Count == 0 && n.ConnectedLines.Count == 0)
        gModel.ModelRegistry.removePoint(n, false);
    }
    private static void releaseNodePoint(StructNode n) {
      if (n != null && n.ConnectedElements.Count == 0 && n.ConnectedLines.Count == 0)
        gModel.ModelRegistry.removePoint(n, false);
    }
    public static IStructNode duplicatePoint(IStructNode node) {
      StructNode n = gModel.ModelRegistry.PointManager[node.ID];
      if (n == null)
        return new StructNode(node);
      return new StructNode(n);
    }
    public static Guid bakePoint(Rhino.RhinoDoc rhinoDoc, IStructNode node) {
      bool changesSuppressed = GGRhinoUtil.Instance.ChangeState.isSuppressed();
      GGRhinoUtil.Instance.ChangeState.suppress();
      StructNode n = gModel.ModelRegistry.PointManager[node.ID];
      if (n == null) {
        n = new StructNode(node);
        gModel.ModelRegistry.addPoint(n);
      }
      n.Point = node.Point;
      if (!StructureModel.Document.Attached) {
        StructureModel.Document.attach(gModel, true, false);
      }
      n.bake(rhinoDoc);
      GGRhinoUtil.Instance.ChangeState.Suppressed = changesSuppressed;
      return n.Guid;
    }
    public static IStructNode allocatePoint(Rhino.Geometry.Point3d pt, StructNodeAttributes atts, int loID, double tol) {
      checkMemberLicense();
      Rhino.Geometry.Point3d cnPt = pt.IsValid ? new Rhino.Geometry.Point3d(pt.X, pt.Y, pt.Z) : default(Rhino.Geometry.Point3d);
      // Unlike allocateNode, the point is always moved through the CAD transform and the tolerance
      // is used unscaled.
      cnPt.Transform(ZenviNia.GGRhino.GGRhino.mXformFromCAD);
      int lOwner = Math.Max(1, loID);
      bool newOwner = false;
      StructNode n = gModel.ModelRegistry.establishPoint(cnPt, ref lOwner, tol, out newOwner);
      n.applyAttributes(atts);
      if (atts != null && !string.IsNullOrEmpty(atts.Name))
        n.Name = atts.Name;
      return n;
    }
    /// <summary>
    /// Convenience function instantiate or retrieve beam with parameters provided
    /// </summary>
    public static SAP.SAPFrame allocateBeam(Elements.StructElem.StructCurveElemAtts atts, int prop, int nodeIDOne, int nodeIDTwo, Rhino.Geometry.Point3d nPt1, Rhino.Geometry.Point3d nPt2, Rhino.Geometry.Curve cl, int nodeIDOrient, Rhino.Geometry.Point3d ptOrient, double angle) {
      return allocateSAPFrame(atts, prop, nodeIDOne, nodeIDTwo, nPt1, nPt2, cl, nodeIDOrient, ptOrient, angle);
    }
  }
}
