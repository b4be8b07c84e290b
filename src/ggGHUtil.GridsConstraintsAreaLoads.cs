/*
 * Static helpers on ggGHUtil create structural model objects in the shared gModel and register
 * each with its manager in gModel.ModelRegistry. The objects are cables, constraints, section
 * cuts, area elements, grid lines and axes, mass sources, area loads, response spectra and section
 * properties. Each creator draws an ID from the matching manager's generateNewGuid, builds the
 * object, sets the ID and then calls Add or a registry add method, in that order. Most creators
 * call allocateModel first. Some instead pass a validity check that either throws or returns null
 * before any ID is drawn. The release helpers remove by ID from the same managers.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.Rhino;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructGrids;
using ZenviNia.GGRhino;
using Rhino;
using Rhino.Input.Custom;
using ZenviNia.Structure;
using Rhino.Display;
using System.Linq;
using Rhino.FileIO;
using Rhino.Render.ChangeQueue;

namespace ZenviNia
{
    public partial class ggGHUtil
    {
        #region Elements
        /// <summary>
        /// Builds a cable between two nodes and registers it as a frame. Each end is chosen in a
        /// fixed order of sources: a curve endpoint if cl is given, otherwise the given positive
        /// node ID, otherwise a node allocated at the given point. Ends that resolve to the same
        /// node throw. prop must not be null, because its ID is read.
        /// </summary>
        public static IStructBeam allocateCable(StructPropSec prop, int nodeIDOne, int nodeIDTwo, Point3d nPt1, Point3d nPt2, Curve cl, SAPCableType cableType, int numSegs, double addWeight, double projLoad, double shapeVal, bool useDeform, bool asFrame, int loNodeID, int loELemID, double coincNodeTol)
        {
            allocateModel();
            double scale = GGRhino.GGRhino.mScaleFromCAD;
            // Node allocation starts from at least 1, so a loNodeID of 0 or -5 becomes 1.
            int loN = Math.Max(1, loNodeID);
            // The tolerance is the document's absolute tolerance converted with the same scale
            // factor as the points, so a unitless distance in scaled coordinates is compared
            // against it.
            double TOL = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * GGRhino.GGRhino.mScaleFromCAD;
            Point3d end = Point3d.Unset;
            Vector3d error1 = Vector3d.Unset;
            Vector3d error2 = Vector3d.Unset;
            SAPNode startNode = null;
            SAPNode endNode = null;
            // A non-positive ID means the end comes from nPt1. If nPt1 is also Unset, startNode
            // stays null and nodeIDOne keeps its non-positive value.
            if (nodeIDOne <= 0)
            {
                if (nPt1 != Point3d.Unset)
                {
                    // The requested point is scaled before the comparison because the node
                    // position Point is compared in scaled units.
                    Point3d nScaled = new Point3d(nPt1.X, nPt1.Y, nPt1.Z) * scale;
                    startNode = (SAPNode)allocateNode(nPt1, null, Plane.Unset, loN, 0, coincNodeTol);
                    nodeIDOne = startNode.cGUID;
                    Point3d pnt = startNode.Point;
                    // allocateNode receives coincNodeTol, so the node it returns can sit away from
                    // the requested point. The scaled offset is kept in error1 when it exceeds
                    // TOL.
                    if (pnt.DistanceTo(nScaled) > TOL)
                        error1 = nScaled - pnt;
                }
            }
            else
            {
                // A positive ID refers to an existing node. Its UseCount is raised for this cable end
                // and lowered again if the ends turn out to coincide.
                startNode = gModel.ModelRegistry.NodeManager[nodeIDOne];
                if (startNode != null)
                    startNode.UseCount++;
            }
            // The end node follows the same rules as the start node, using nPt2, nodeIDTwo and
            // error2.
            if (nodeIDTwo <= 0)
            {
                if (nPt2 != Point3d.Unset)
                {
                    Point3d nScaled = new Point3d(nPt2.X * scale, nPt2.Y * scale, nPt2.Z * scale);
                    endNode = (SAPNode)allocateNode(nPt2, null, Plane.Unset, loN, 0, coincNodeTol);
                    nodeIDTwo = endNode.cGUID;
                    Point3d pnt = endNode.Point;
                    if (pnt.DistanceTo(nScaled) > TOL)
                        error2 = nScaled - pnt;
                }
            }
            else
            {
                endNode = gModel.ModelRegistry.NodeManager[nodeIDTwo];
                if (endNode != null)
                    endNode.UseCount++;
            }
            // A curve takes precedence: its endpoints replace whatever start and end nodes were
            // chosen from IDs or points above, and their UseCount increments are undone.
            if (cl != null)
            {
                if (startNode != null)
                    startNode.UseCount--;
                if (endNode != null)
                    endNode.UseCount--;
                end = cl.PointAtStart;
                startNode = (SAPNode)allocateNode(end, null, Plane.Unset, loN, 0, coincNodeTol);
                nodeIDOne = startNode.cGUID;
                Point3d pnt = startNode.Point;
                if (pnt.DistanceTo(end) > TOL)
                    error1 = end - pnt;
                end = cl.PointAtEnd;
                endNode = (SAPNode)allocateNode(end, null, Plane.Unset, loN, 0, coincNodeTol);
                nodeIDTwo = endNode.cGUID;
                pnt = endNode.Point;
                if (pnt.DistanceTo(end) > TOL)
                    error2 = end - pnt;
            }
            // A cable whose two ends resolve to the same node is rejected. The UseCount increments made
            // for both ends are undone before throwing.
            if (nodeIDOne == nodeIDTwo)
            {
                SAPNode nnn = gModel.ModelRegistry.NodeManager[nodeIDOne];
                string msg = "";
                if (nnn != null)
                    msg = nnn.Point.ToString();
                if (startNode != null)
                    startNode.UseCount--;
                if (endNode != null)
                    endNode.UseCount--;
                throw new Exception("Nodes with " + nodeIDOne.ToString() + " are coincident...   node positions:  " + msg);
            }
            // The element number is requested starting from loELemID, floored at 1.
            int elemID = gModel.ModelRegistry.FrameManager.generateNewGuid(Math.Max(1, loELemID));
            SAPCable beamSAP = new SAPCable(elemID, nodeIDOne, nodeIDTwo, cableType, numSegs, addWeight, projLoad, shapeVal, useDeform, asFrame);
            beamSAP.Name = "Cable" + elemID.ToString();
            beamSAP.PropID = prop.ID;
            // NodeIDs is set from the resolved pair, which is the same pair passed to the
            // constructor.
            beamSAP.NodeIDs = new int[2] { nodeIDOne, nodeIDTwo };
            gModel.ModelRegistry.addFrame(beamSAP);
            return beamSAP;
        }

        #endregion
        #region Constraints
        /// <summary>
        /// The check at the top runs before any ID is drawn, so a failed check leaves
        /// ConstraintManager untouched and throws. The name is prefixed with the new ID, so ID 3
        /// and name "Top" give "ConLoc3 Top". The six flags are passed straight to
        /// SAPConstraintLocal.
        /// </summary>
        public static StructConstraint allocateConstraintLocal(string name, IStructList group, bool x, bool y, bool z, bool xx, bool yy, bool zz)
        {
            if (dj.bnz() != dj.dk.Valid)
            {
                if (aml)
                    amo();
                throw new Exception("License error: " + ae.amh);
            }
            int loParentID = gModel.ModelRegistry.ConstraintManager.generateNewGuid(1);
            SAPConstraintLocal constraint = new SAPConstraintLocal("ConLoc" + loParentID.ToString() + " " + name, group, x, y, z, xx, yy, zz);
            // cGUID is set from the generated ID after construction, so the ID inside the name and
            // cGUID always match.
            constraint.cGUID = loParentID;
            gModel.ModelRegistry.ConstraintManager.Add(constraint);
            return constraint;
        }
        /// <summary>
        /// Creates a diaphragm constraint about the given axis in coordSys. The check, ID drawing
        /// and naming follow the same pattern as allocateConstraintLocal, with the prefix "ConDia"
        /// instead, so ID 7 and "Floor" give "ConDia7 Floor".
        /// </summary>
        public static StructConstraint allocateConstraint(string name, IStructList group, SAPConstraintDiaphragm.AXIS axis, IStructAxis coordSys, bool replace)
        {
            if (dj.bnz() != dj.dk.Valid)
            {
                if (aml)
                    amo();
                throw new Exception("License error: " + ae.amh);
            }
            int loParentID = gModel.ModelRegistry.ConstraintManager.generateNewGuid(1);
            SAPConstraintDiaphragm constraint = new SAPConstraintDiaphragm("ConDia" + loParentID.ToString() + " " + name, group, axis, coordSys, replace);
            constraint.cGUID = loParentID;
            gModel.ModelRegistry.ConstraintManager.Add(constraint);
            return constraint;
        }
        #endregion
        #region Design
        /// <summary>
        /// Creates a section cut over a Brep surface with a local axis. The cut is constructed with
        /// ID 0 and then given a usable ID before it is added to SectionCutManager.
        /// </summary>
        public static SAPSectionCut allocateSectionCut(string name, string group, Brep cutsurface, Plane localaxis,Vector3d direction)
        {
            allocateModel();
            SAPSectionCut sectioncut = new SAPSectionCut(0, name, group, cutsurface, localaxis);
            int id = sectioncut.cGUID;
            // The ID from the constructor is kept only when it is positive and not already taken
            // in SectionCutManager. Otherwise a new one is drawn starting from 1.
            if (id <= 0 || gModel.ModelRegistry.SectionCutManager[sectioncut.ID] != null)
                sectioncut.cGUID = gModel.ModelRegistry.SectionCutManager.generateNewGuid(1);
            // An invalid direction, such as Vector3d.Unset, leaves the cut without a setDirection
            // call.
            if(direction.IsValid)
            sectioncut.setDirection(direction, 0);
            gModel.ModelRegistry.SectionCutManager.Add(sectioncut);
            return sectioncut;

        }
        public static void releaseSectionCut(int id)
        {
            gModel.ModelRegistry.SectionCutManager.Remove(id);
        }
        #endregion
        #region AreaElements
        /// <summary>
        /// Creates an area element from a polyline perimeter. Repeated closing points and
        /// consecutive duplicate points are dropped. Every remaining corner gets a node, and those
        /// nodes are returned through the nodes parameter. Null is returned when the check fails or
        /// when fewer than three distinct corners remain. In both cases nothing is added to
        /// PlateManager.
        /// </summary>
        public static SAPArea allocateArea(Struct2DProp prop, Polyline perim, string name, Vector3d direction, SAPMeshOptions smo, out List<StructNode> nodes)
        {
            nodes = new List<StructNode>(4);
            string vecstr = "";
               
            // This check returns null instead of throwing. nodes is then the empty list created
            // above.
            if (dj.boc(ref vecstr) != dj.dk.Valid)
            {
                if (aml)
                    amo();
                return null;
            }

            // The current NodeManager.Last is passed to every allocateNode call below as the same
            // starting ID.
            int id = gModel.ModelRegistry.NodeManager.Last;
            List<int> nodeIDs = new List<int>();

            int count = perim.Count;
            Point3d startpt = perim[count - 1];
            double tol = gModel.Tolerance;
            // Trailing points within tolerance of the first point are trimmed off. For a closed
            // perimeter (0,0),(1,0),(1,1),(0,0), count drops from 4 to 3, and startpt becomes
            // (1,1). If every point matches the first, count reaches 0 and null is returned.
            while (startpt.DistanceTo(perim[0]) < tol)
            {
                count--;
                if (count == 0)
                    return null;//should not happen!
                startpt = perim[count - 1];
            }
            // startpt begins as the last kept point, so the first point is also compared with the
            // closing corner. Any point within tolerance of the previously kept point is skipped.
            // For (0,0),(1,0),(1,0),(1,1) the second (1,0) is skipped, which leaves three nodes.
            for (int i = 0; i < count; i++)
            {
                Point3d pt = perim[i];
                if (pt.DistanceTo(startpt) < tol)
                    continue;
                StructNode node = allocateNode(pt, null, id, gModel.Tolerance, false);
                nodeIDs.Add(node.ID);
                nodes.Add(node);
                startpt = pt;
            }
            // Nodes allocated so far stay in the nodes list and in the model even when the area is
            // rejected here.
            if (nodeIDs.Count < 3)
                return null;

            // A null prop gives property ID 0. The node IDs keep perimeter order.
            SAPArea area = new SAPArea(gModel.ModelRegistry.PlateManager.generateNewGuid(1), prop == null ? 0 : prop.cGUID, nodeIDs.ToArray(), smo);
            area.Model =gModel;
            if (direction.IsValid)
            {
                area.orientAlong(direction);
            }
            // The area is registered before it is named, so the name lookup further down runs with
            // this area already in PlateManager.
            gModel.ModelRegistry.addArea(area);
            // When UpdateTag is set, the name is a leading space plus the ID and an optional " - name",
            // for example " 12 - Roof".
            if (gModel.UpdateTag)
            {
                area.Name = (gModel.UpdateTag ? " " : "") + area.cGUID.ToString() + (String.IsNullOrEmpty(name) ? "" : (" - " + name));
                return area;
            }
            else if (!string.IsNullOrEmpty(name))
            {
                SAPArea test = gModel.ModelRegistry.PlateManager.getByName(name);
                if (test != null)
                {
                    if (test == area)
                        return area;
                    area.Name = area.cGUID.ToString() + " - " + name;
                    return area;
                }
                area.Name = name;
            }
            else
            {
                // With no name and no UpdateTag, the name is just the ID, for example "12".
                area.Name = area.cGUID.ToString();
                return area;
            }
            return area;
        }
        /// <summary>
        /// Resolves the 2D property by name through Prop2DManager.establishByName and forwards its
        /// cGUID to the ID-based overload. That call passes Vector3d.Unset as the orientation
        /// vector, so only orientNode and orientAngle set orientation.
        /// </summary>
        public static SAPArea allocateFE(string prop, int groupID, int nodeIDOne, int nodeIDTwo, int nodeIDThree, int nodeIDFour, Point3d pt1, Point3d pt2, Point3d pt3, Point3d pt4, IStructNode orientNode, double orientAngle, ref SAPArea triAdditional, int lowNodeID, int lowElemID, bool triangulate, bool dummy)
        {
            Struct2DProp p = gModel.ModelRegistry.Prop2DManager.establishByName(prop);
            return allocateFE(p.cGUID, groupID, nodeIDOne, nodeIDTwo, nodeIDThree, nodeIDFour,pt1,pt2,pt3,pt4, orientNode, Vector3d.Unset, orientAngle,ref triAdditional,lowNodeID,lowElemID,triangulate, dummy);
        }
        #endregion
        #region Grids
        /// <summary>
        /// The grid line number is requested starting from loID. A General line is built from the
        /// curve alone, so type and cOrd are not passed in that case.
        /// </summary>
        public static SAPGridLine allocateGridLine(int loID, string name, int axisID, SAPGridLine.GRIDLINETYPE type, double cOrd, Curve curve)
        {
            allocateModel();
            try
            {
                SAPGridLine line = null;
                int loInc = gModel.ModelRegistry.GridLineManager.generateNewGuid(loID);
                if (type == SAPGridLine.GRIDLINETYPE.General)
                    line = new SAPGridLine(loInc, name, axisID, curve);
                else
                    line = new SAPGridLine(loInc, name, axisID, type, cOrd, curve);
                gModel.ModelRegistry.GridLineManager.Add(line);
                return line;
            }
            catch (Exception e)
            {
                ggBasic.printMessage(e.Message);
            }
            // Any failure during creation is printed, and the caller gets null instead of an
            // exception.
            return null;
        }

        /// <summary>
        /// Removes the grid line with this ID from GridLineManager.
        /// </summary>
        public static void releaseGridLine(int id)
        {
            gModel.ModelRegistry.GridLineManager.Remove(id);
        }
        /// <summary>
        /// Only SAP grid lines on the given axis are returned. Other grid line kinds in GridLineManager are
        /// ignored.
        /// </summary>
        public static List<SAPGridLine> retrieveGridLines(int axisID)
        {
            List<SAPGridLine> ret = new List<SAPGridLine>();
            foreach (StructGridLine line in gModel.ModelRegistry.GridLineManager)
            {
                SAPGridLine sapLine = line as SAPGridLine;
                if (sapLine != null)
                    if (sapLine.mAxisID == axisID)
                        ret.Add(sapLine);
            }
            return ret;
        }

        /// <summary>
        /// The axis number is requested starting from loID. The plane is given to SAPGridAxis
        /// together with the upper and lower stories.
        /// </summary>
        public static SAPGridAxis allocateGridAxis(int loID, string name, Plane plane, STRUCTAXISTYPE type, BuildingStory upstory, BuildingStory lowstory)
        {
            allocateModel();
            try
            {
                // An invalid plane creates no axis and returns null, the same result as a failure,
                // whose message is printed.
                if (plane.IsValid)
                {
                    SAPGridAxis axis = new SAPGridAxis(gModel.ModelRegistry.AxisManager.generateNewGuid(loID), name, type, plane, upstory, lowstory);
                    gModel.ModelRegistry.AxisManager.Add(axis);
                    return axis;
                }
            }
            catch (Exception e)
            {
                ggBasic.printMessage(e.Message);
            }
            return null;
        }
        #endregion
        #region Normal
        /// <summary>
        /// Releases the model through gModel.releaseSAP.
        /// </summary>
        public static void comRemove()
        {
            gModel.releaseSAP();
        }
        /// <summary>
        /// Reads the model at path into gModel through openAndRead.
        /// </summary>
        public static void comExtract(string path)
        {
            gModel.openAndRead(path);
        }
        /// <summary>
        /// Starts a new model in gModel, passing true to newModel.
        /// </summary>
        public static void comNew()
        {
            gModel.newModel(true);
        }

        #endregion
        #region Masses
        /// <summary>
        /// Registers a mass source and returns its final ID. The ID search starts at the source's
        /// own cGUID or at 1, whichever is larger, so a source with cGUID 0 starts at 1, and cGUID
        /// is overwritten with the result.
        /// </summary>
        public static int allocateMassSource(SAPMassSource ms, bool isReference = false)
        {
            allocateModel();
            ms.cGUID = gModel.ModelRegistry.MassSourceManager.generateNewGuid(Math.Max(ms.cGUID, 1));
            // A reference source is marked EXTERNAL before it is added.
            if (isReference)
                ms.Status = StructObj.STATUS.EXTERNAL;
            gModel.ModelRegistry.MassSourceManager.Add(ms);
            return ms.cGUID;
        }
        public static void releaseMassSource(int id)
        {
            gModel.ModelRegistry.MassSourceManager.Remove(id);
        }
        #endregion
        #region Load
        /// <summary>
        /// Adds one uniform load on a single area for load case lc, tied to area.ID and lc.cGUID.
        /// The load's ID is the one returned by generateNewGuid(1).
        /// </summary>
        public static StructLoad allocateLoadAreaUniform(IStructFiniteElement area, StructLoadCase lc, AxisReference axisRef, bool projected, CARTAXIS axis, double val)
        {
            allocateModel();
            int loParentIDInc = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
            StructLoad load = new SAPLoadAreaUniform(area.ID, lc.cGUID, val, axisRef, projected, axis);
            load.cGUID = loParentIDInc;
            gModel.ModelRegistry.LoadManager.Add(load);
            loParentIDInc = gModel.ModelRegistry.LoadManager.generateNewGuid(loParentIDInc);

            return load;
        }

        /// <summary>
        /// Adds one uniform load per element that the list definition expands to. All loads share
        /// the case, value, axis settings and projection flag, and the loads are returned in
        /// expansion order.
        /// </summary>
        public static List<StructLoad> allocateLoadAreaUniform(IStructList elems, StructLoadCase lc, AxisReference axisRef, bool projected, CARTAXIS axis, double val)
        {
            allocateModel();
            List<StructLoad> loads = new List<StructLoad>();
            int loParentIDInc = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
            // The list definition is expanded into individual element IDs against ListManager. An empty
            // expansion returns an empty list and adds no loads.
            IList<int> ids = new StructList(0, "", StructListType.ELEMENT, elems.Def).expandIDs(gModel.ModelRegistry.ListManager);
            for (int i = 0; i < ids.Count; i++)
            {
                StructLoad load = new SAPLoadAreaUniform(ids[i], lc.cGUID, val, axisRef, projected, axis);
                // Each load takes the current ID. Add runs before the next generateNewGuid call,
                // so the manager already holds the ID just used when the next one is requested
                // from that point.
                load.cGUID = loParentIDInc;
                loads.Add(load);
                gModel.ModelRegistry.LoadManager.Add(load);
                loParentIDInc = gModel.ModelRegistry.LoadManager.generateNewGuid(loParentIDInc);
            }

            return loads;
        }

        /// <summary>
        /// Adds one load that carries an area's load to frames, with twoWay passed through. The
        /// check at the top throws before an ID is drawn. Unlike the uniform variant, this method
        /// does not call allocateModel.
        /// </summary>
        public static StructLoad allocateLoadAreaToFrame(IStructFiniteElement area, StructLoadCase lc, AxisReference axisRef, bool twoWay, bool projected, CARTAXIS axis, double val)
        {
            if (dj.bnz() != dj.dk.Valid)
            {
                if (aml)
                    amo();
                throw new Exception("License error: " + ae.amh);
            }
            int loParentIDInc = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
            StructLoad load = new SAPLoadAreaToFrame(area.ID, lc.cGUID, val, twoWay, axisRef, projected, axis);
            load.cGUID = loParentIDInc;
            gModel.ModelRegistry.LoadManager.Add(load);
            loParentIDInc = gModel.ModelRegistry.LoadManager.generateNewGuid(loParentIDInc);

            return load;
        }

        /// <summary>
        /// This is the list form of the area-to-frame load. It passes the same check, expands
        /// elems.Def into element IDs and adds one load per ID, drawing IDs as in the uniform list
        /// form.
        /// </summary>
        public static List<StructLoad> allocateLoadAreaToFrame(IStructList elems, StructLoadCase lc, AxisReference axisRef, bool twoWay, bool projected, CARTAXIS axis, double val)
        {
            if (dj.bnz() != dj.dk.Valid)
            {
                if (aml)
                    amo();
                throw new Exception("License error: " + ae.amh);
            }
            List<StructLoad> loads = new List<StructLoad>();
            int loParentIDInc = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
            IList<int> ids = new StructList(0, "", StructListType.ELEMENT, elems.Def).expandIDs(gModel.ModelRegistry.ListManager);
            for (int i = 0; i < ids.Count; i++)
            {
                StructLoad load = new SAPLoadAreaToFrame(ids[i], lc.cGUID, val, twoWay, axisRef, projected, axis);
                load.cGUID = loParentIDInc;
                loads.Add(load);
                gModel.ModelRegistry.LoadManager.Add(load);
                loParentIDInc = gModel.ModelRegistry.LoadManager.generateNewGuid(loParentIDInc);
            }

            return loads;
        }

        /// <summary>
        /// Adds a wind pressure load on a single area, with pressure coefficient Cp and the
        /// windward flag. There is neither an allocateModel call nor a check, so gModel must
        /// already exist.
        /// </summary>
        public static StructLoad allocateLoadWindPressure(IStructFiniteElement area, StructLoadCase lc, bool windward, double Cp)
        {

            int loParentIDInc = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
            StructLoad load = new SAPLoadWindPressure(area.ID, lc.cGUID, Cp, windward);
            load.cGUID = loParentIDInc;
            gModel.ModelRegistry.LoadManager.Add(load);
            loParentIDInc = gModel.ModelRegistry.LoadManager.generateNewGuid(loParentIDInc);

            return load;
        }

        /// <summary>
        /// Adds one wind pressure load per expanded element ID, all sharing Cp and windward. An
        /// empty expansion returns an empty list.
        /// </summary>
        public static List<StructLoad> allocateLoadWindPressure(IStructList elems, StructLoadCase lc, bool windward, double Cp)
        {
            List<StructLoad> loads = new List<StructLoad>();
            int loParentIDInc = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
            IList<int> ids = new StructList(0, "", StructListType.ELEMENT, elems.Def).expandIDs(gModel.ModelRegistry.ListManager);
            for (int i = 0; i < ids.Count; i++)
            {
                StructLoad load = new SAPLoadWindPressure(ids[i], lc.cGUID, Cp, windward);
                load.cGUID = loParentIDInc;
                loads.Add(load);
                gModel.ModelRegistry.LoadManager.Add(load);
                loParentIDInc = gModel.ModelRegistry.LoadManager.generateNewGuid(loParentIDInc);
            }

            return loads;
        }
        #endregion
        #region Spectrum
        /// <summary>
        /// Registers a response spectrum and returns its ID. The search starts at its own cGUID or
        /// at 1. An unnamed spectrum is named from its ID, so ID 4 gives "RespSpec4".
        /// </summary>
        public static int allocateResponseFunction(ResponseSpectra rs)
        {
            allocateModel();
            rs.cGUID = gModel.ModelRegistry.ResponseSpectraManager.generateNewGuid(Math.Max(rs.cGUID, 1));
            if (string.IsNullOrEmpty(rs.Name))
                rs.Name = "RespSpec" + rs.cGUID.ToString();
            gModel.ModelRegistry.ResponseSpectraManager.Add(rs);
            return rs.cGUID;
        }
        /// <summary>
        /// Removes the spectrum with this ID from ResponseSpectraManager.
        /// </summary>
        public static void releaseResponseFunction(int id)
        {
            gModel.ModelRegistry.ResponseSpectraManager.Remove(id, true);
        }
        #endregion
        #region Property
        /// <summary>
        /// Creates a section-designer section from shapes. Section names must be unique without
        /// regard to case. A clash throws even when shapes is empty, because the name scan runs
        /// first.
        /// </summary>
        public static SAPSectDesignerProp allocateSDSection(List<SAPSectDesignerShape> shapes, string name, StructMaterial material, int designtype, StructPropSec.Parameters prms)
        {
            allocateModel();
            if (String.IsNullOrEmpty(name))
                name = "SectDes";

            int id = gModel.ModelRegistry.SectionManager.Last + 1;

            // Every section number from 1 up to Last is checked, and empty slots are skipped. A
            // requested "sectdes" clashes with an existing "SectDes", and the message names the
            // clashing number.
            for (int i = 1; i < id; i++)
            {
                SAPSect sap = gModel.ModelRegistry.SectionManager[i];
                if (sap == null)
                    continue;
                if (String.Compare(sap.Name, name, true) == 0)
                    throw new Exception("SAPSection property number:  " + i.ToString() + " - equals name:  " + name);
            }
            // The section number is requested starting from prms.LowID.
            int num = gModel.ModelRegistry.SectionManager.generateNewGuid(prms.LowID);
            SAPSectDesignerProp sapsd = null;
            // Without shapes no section is made and null is returned.
            if (shapes.Count > 0)
            {
                sapsd = new SAPSectDesignerProp(num, name, material, (SAPSectDesignerProp.DesignType)designtype, prms, shapes);
                sapsd.Params.dvl =false ;
                gModel.ModelRegistry.SectionManager.Add(sapsd);
            }
            return sapsd;
        }
        /// <summary>
        /// Creates an external section from a profile object. An empty name falls back to
        /// profile.Title. A name with a profile or catalogue prefix is parsed, and its Title
        /// replaces the name when parsing succeeds.
        /// </summary>
        public static SAPSect allocateSDShape(StructBaseProperties profile, string name, StructMaterial material, string filename)
        {
            allocateModel();
            if (string.IsNullOrEmpty(name))
            {
                name = profile.Title;
            }
            else if (name.StartsWith(StructBaseProperties.ProfilePrefix) || name.StartsWith(StructBaseProperties.CataloguePrefix))
            {
                StructBaseProperties bp = StructBaseProperties.Parse(name);
                if (bp != null) name = bp.Title;
            }
            SAPSect sap = new SAPSect(gModel.ModelRegistry.SectionManager.generateNewGuid(1), name, material);
            // Sections from this helper are always marked EXTERNAL.
            sap.Status = StructObj.STATUS.EXTERNAL;
            // When setProfile accepts the profile, only the file name is stored. Otherwise the raw
            // profile is stored, unless it is null, in which case nothing is added.
            if (sap.setProfile(profile, name, 1))
            {
                sap.SectionFile = filename;
                gModel.ModelRegistry.SectionManager.Add(sap);
                return sap;
            }
            StructBaseProperties chkProfile = profile;
            if (chkProfile == null)
                return null;
            sap.Profile = chkProfile;
            gModel.ModelRegistry.SectionManager.Add(sap);
            return sap;
            
        }
        /// <summary>
        /// Creates a section from a profile string and a section file. An empty profile string
        /// builds a profile from name instead, and this happens before the required-name check. A
        /// prefixed name is reduced to its parsed Title.
        /// </summary>
        public static SAPSect allocateSDShape(string profile, string name, StructMaterial material, string filename)
        {
            StructBaseProperties chkProfile = null;
            if (!String.IsNullOrEmpty(profile))
            {
                StructBaseProperties bp = StructBaseProperties.Parse(profile);
                chkProfile = bp;
            }
            else
            {
                chkProfile = new StructBaseProperties(name);
            }
            if (String.IsNullOrEmpty(name))
                throw new Exception("allocateSDShape - named required");
            if (name.StartsWith(StructBaseProperties.ProfilePrefix) || name.StartsWith(StructBaseProperties.CataloguePrefix))
            {
                StructBaseProperties bp = StructBaseProperties.Parse(name);
                if (bp != null) name = bp.Title;
            }
        

            // Null is returned only when parsing the profile string gave nothing and no file name
            // is given. A file name alone is enough to create the section.
            if (chkProfile == null && string.IsNullOrEmpty(filename))
                return null;
            
            SAPSect sap = new SAPSect(gModel.ModelRegistry.SectionManager.generateNewGuid(1), name, material);
            sap.Name = name;
            sap.Profile = chkProfile;
            // The section is marked as not defined by dimensions. Its file section name is the
            // resolved name, and it is stored together with filename.
            sap.ByDimensions = false;
            sap.FileSectionName = name;
            sap.SectionFile = filename;
            gModel.ModelRegistry.SectionManager.Add(sap);
            return sap;
        }

        #endregion
    }
}
