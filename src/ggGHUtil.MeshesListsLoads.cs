using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using ZenviNia.Structure;
using SAP = ZenviNia.Structure.SAP;
using BasicOpenNurbs = ZenviNia.Geometry.BasicOpenNurbs;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia
{
    public partial class ggGHUtil
    {
        /// <summary>
        /// Creates 2D finite element mesh(s) from a faceted brep (i.e. all sub surface areas are planar)
        /// </summary>
        /// <param name="propID">Section Property ID for the section to apply to the finite elements</param>
        /// <param name="facetedBrep">Brep representing the area to mesh</param>
        /// <param name="atts">Attributes for the 2d finite elements</param>
        /// <param name="points">List of points to ensure included as finite element nodes</param>
        /// <param name="edgeLength">Length of finite elements</param>
        /// <param name="nodes">List of finite element nodes</param>
        /// <param name="allowNewVertex">True if new vertices may be added to the mesh</param>
        /// <returns>Generated finite element mesh</returns>
        public static List<SAP.SAPArea> MeshFacetedBrep(int propID, Brep facetedBrep, Structure.Elements.StructElem.StructFiniteElemAtts atts, List<Point3d> points, double edgeLength, out List<StructNode> nodes, bool allowNewVertex)
        {
            string str = "";
            // Meshing only proceeds when this check reports Valid. Otherwise the message is built
            // from str and the exception is thrown.
            if (dj.bod(ref str) != dj.dk.Valid)
            {
                if (aml)
                    amo();
                throw new Exception(str + ahh.raj(22419) + ae.amh);
            }
            // These are the fallback tolerances used when no Rhino document is open: 1e-5 in
            // absolute units and 1 degree in radians.
            double tol = 0.00001;
            double angTol = Math.PI / 180.0;
            if (RhinoDoc.ActiveDoc != null)
            {
                tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
                angTol = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
            }
            // The minimum edge length is one tenth of the target, so with edgeLength = 2.0 it is
            // 0.2.
            Mesh mesh = Mesher.MeshBrep(facetedBrep, points, edgeLength, new Mesher.Options(tol) { MinEdgeLength = edgeLength / 10, AngleTolerance = angTol, AllowNewVertex = allowNewVertex, bir = true }, ref str);
            // If meshing fails, the message that Mesher.MeshBrep placed in str is rethrown as the exception
            // text.
            if (mesh == null)
                throw new Exception(str);
            Mesh extraMesh = new Mesh();
            // A single property ID is used for every element in the mesh. No extra directions or
            // values are passed, and extraMesh is discarded.
            return MeshGenFE(new List<int>() { propID }, mesh, atts, out nodes, false, new List<Vector3d>(), new List<double>(), null, out extraMesh);
        }

        /// <summary>
        /// Allocates a 2D finite element
        /// </summary>
        /// <param name="propID">Section Property ID</param>
        /// <param name="groupID">Group ID</param>
        /// <param name="nodeIDOne">ID for finite element node 1</param>
        /// <param name="nodeIDTwo">ID for finite element node 2</param>
        /// <param name="nodeIDThree">ID for finite element node 3</param>
        /// <param name="nodeIDFour">ID for finite element node 4, required for quad elements</param>
        /// <param name="pt1">Global coordinates of the 1st finite element node</param>
        /// <param name="pt2">Global coordinates of the 2nd finite element node</param>
        /// <param name="pt3">Global coordinates of the 3rd finite element node</param>
        /// <param name="pt4">Global coordinates of the 4th finite element node</param>
        /// <param name="orientNode">Node for which the longitudinal axis points towards</param>
        /// <param name="direction">Direction pointing along the finite element's longitudinal axis</param>
        /// <param name="orientAngle">Angle of the finite element's longitudinal axis</param>
        /// <param name="lowNodeID">Node id to start from when allocating nodes</param>
        /// <param name="lowElemID">Finite element id to start from when allocating that finite element</param>
        public static SAP.SAPArea allocateFE(int propID, int groupID, int nodeIDOne, int nodeIDTwo, int nodeIDThree,
            int nodeIDFour, Point3d pt1, Point3d pt2, Point3d pt3, Point3d pt4, IStructNode orientNode, Vector3d direction, double orientAngle, ref SAP.SAPArea triAdditional, int lowNodeID,
            int lowElemID, bool triangulate, bool dummy)
        {
            amp();
            try
            {
                int nodeID1 = nodeIDOne, nodeID2 = nodeIDTwo;
                int nodeID3 = nodeIDThree;
                double modelScale = GGRhino.GGRhino.mScaleFromCAD;
                int nodeID4 = nodeIDFour;
                int lowNode = lowNodeID;

                bool returnAll = true;
                bool added = false;
                SAP.SAPArea feTri = null;
                if (nodeID1 <= 0)
                {
                    if (pt1 != Point3d.Unset)
                    {
                        // Points are scaled from design-tool units into model units before nodes
                        // are looked up, so matching uses model coordinates.
                        Point3d loc = new Point3d(pt1.X * modelScale, pt1.Y * modelScale, pt1.Z * modelScale);
                        // establishNode may return an existing node at this location instead of a new one,
                        // so shared corners between elements reuse one node. lowNode is advanced
                        // by ref, so later corners search from the updated value.
                        var structNode = gModel.ModelRegistry.establishNode(loc, ref lowNode, out added);
                        nodeID1 = structNode.cGUID;
                        if (added)
                            structNode.Name = "APINODE_" + structNode.cGUID.ToString();
                        // Each element using the node raises this count. releaseFE later calls
                        // releaseNode for each corner.
                        ++structNode.UseCount;
                        // The point is snapped to the stored node position, so later distance and
                        // plane tests use the real node coordinates.
                        pt1 = structNode.Point;
                    }
                }
                else
                {
                    var node = gModel.ModelRegistry.NodeManager[nodeID1];
                    if (node != null)
                        pt1 = node.Point;
                    else
                        returnAll = false;
                }
                if (nodeID2 <= 0)
                {
                    if (pt2 != Point3d.Unset)
                    {
                        Point3d loc = new Point3d(pt2.X * modelScale, pt2.Y * modelScale, pt2.Z * modelScale);
                        var structNode = gModel.ModelRegistry.establishNode(loc, ref lowNode, out added);
                        nodeID2 = structNode.cGUID;
                        if (added)
                            structNode.Name = "APINODE_" + structNode.cGUID.ToString();
                        ++structNode.UseCount;
                        pt2 = structNode.Point;
                    }
                }
                else
                {
                    var node = gModel.ModelRegistry.NodeManager[nodeID2];
                    if (node != null)
                        pt2 = node.Point;
                    else
                        returnAll = false;
                }
                if (nodeID3 <= 0)
                {
                    if (pt3 != Point3d.Unset)
                    {
                        Point3d loc = new Point3d(pt3.X * modelScale, pt3.Y * modelScale, pt3.Z * modelScale);
                        var structNode = gModel.ModelRegistry.establishNode(loc, ref lowNode, out added);
                        nodeID3 = structNode.cGUID;
                        if (added)
                            structNode.Name = "APINODE_" + structNode.cGUID.ToString();
                        ++structNode.UseCount;
                        pt3 = structNode.Point;
                    }
                }
                else
                {
                    var node = gModel.ModelRegistry.NodeManager[nodeID3];
                    if (node != null)
                        pt3 = node.Point;
                    else
                        returnAll = false;
                }
                // Node 4 is looked up or created only when it differs from nodes 1 and 3. A
                // repeated ID there marks a degenerate quad, which is handled as a triangle
                // further down.
                if (nodeID4 <= 0 && nodeID4 != nodeID1 && nodeID4 != nodeID3)
                {
                    if (pt4 != Point3d.Unset)
                    {
                        Point3d loc = new Point3d(pt4.X * modelScale, pt4.Y * modelScale, pt4.Z * modelScale);
                        var structNode = gModel.ModelRegistry.establishNode(loc, ref lowNode, out added);
                        nodeID4 = structNode.cGUID;
                        if (added)
                            structNode.Name = "APINODE_" + structNode.cGUID.ToString();
                        ++structNode.UseCount;
                        pt4 = structNode.Point;
                    }
                }
                else
                {
                    var node = gModel.ModelRegistry.NodeManager[nodeID4];
                    if (node != null)
                        pt4 = node.Point;
                    else
                        returnAll = false;
                }
                SAP.SAPArea fe = null;
                // A missing fourth node, or one that repeats node 1 or node 3, gives a triangle. A
                // triangle with any repeated corner is rejected and returns null, and corners made
                // from points above give back their UseCount.
                if (nodeID4 <= 0 || nodeID3 == nodeID4 || nodeID1 == nodeID4)
                {
                    if (nodeID1 == nodeID2 || nodeID1 == nodeID3 || nodeID2 == nodeID3)
                    {
                        int[] given = { nodeIDOne, nodeIDTwo, nodeIDThree, nodeIDFour }, used = { nodeID1, nodeID2, nodeID3, nodeID4 };
                        for (int i = 0; i < 4; i++)
                            if (given[i] <= 0 && used[i] > 0)
                                --gModel.ModelRegistry.NodeManager[used[i]].UseCount;
                        return null;
                    }
                    // Triangles take the first free ID from 1 upward, whereas quads start their
                    // search at lowElemID.
                    fe = new SAP.SAPArea(gModel.ModelRegistry.PlateManager.generateNewGuid(1), propID, new int[] { nodeID1, nodeID2, nodeID3 });
                    gModel.ModelRegistry.addArea(fe);
                    if (orientNode != null)
                    {
                        fe.OrientNodeID = orientNode.ID;
                        fe.Angle = orientAngle;
                    }
                    else if (direction.IsValid)
                        fe.orientAlong(direction, orientAngle);
                    else
                        fe.Angle = orientAngle;
                    fe.GroupID = groupID;
                    fe.Dummy = dummy;
                }
                else if (!triangulate)
                {
                    fe = new SAP.SAPArea(gModel.ModelRegistry.PlateManager.generateNewGuid(lowElemID), propID, new int[] { nodeID1, nodeID2, nodeID3, nodeID4 });
                    gModel.ModelRegistry.addArea(fe);
                    if (orientNode != null)
                    {
                        fe.OrientNodeID = orientNode.ID;
                        fe.Angle = orientAngle;
                    }
                    else if (direction.IsValid)
                        fe.orientAlong(direction, orientAngle);
                    else
                        fe.Angle = orientAngle;
                    fe.GroupID = groupID;
                    fe.Dummy = dummy;
                }
                else
                {
                    int aNextID = gModel.ModelRegistry.PlateManager.generateNewGuid(lowElemID);
                    // If any supplied node ID was not found, the corner points cannot be trusted
                    // for the geometry tests. A single quad is made from the IDs as given, without
                    // splitting.
                    if (!returnAll)
                    {
                        fe = new SAP.SAPArea(aNextID, propID, new int[] { nodeID1, nodeID2, nodeID3, nodeID4 });
                        gModel.ModelRegistry.addArea(fe);
                        if (orientNode != null)
                        {
                            fe.OrientNodeID = orientNode.ID;
                            fe.Angle = orientAngle;
                        }
                        else if (direction.IsValid)
                            fe.orientAlong(direction, orientAngle);
                        else
                            fe.Angle = orientAngle;
                        fe.GroupID = groupID;
                        fe.Dummy = dummy;
                        return fe;
                    }
                    // Each edge length of the quad feeds maxLength and minLength, with the first
                    // edge seeding both.
                    double maxLength = pt1.DistanceTo(pt2), minLength = maxLength;
                    double dist = pt2.DistanceTo(pt3);
                    if (dist > maxLength)
                        maxLength = dist;
                    else if (dist < minLength)
                        minLength = dist;
                    dist = pt3.DistanceTo(pt4);
                    if (dist > maxLength)
                        maxLength = dist;
                    else if (dist < minLength)
                        minLength = dist;
                    dist = pt4.DistanceTo(pt1);
                    if (dist > maxLength)
                        maxLength = dist;
                    else if (dist < minLength)
                        minLength = dist;
                    Plane pOne = new Plane(pt1, pt2, pt3);
                    Vector3d axis = pOne.ZAxis;
                    pOne.ClosestPoint(pt4);
                    // Three interior angles are compared against gScaleModelToCurrent; the result of this branch is
                    // not used by the split decision below.
                    if (BasicOpenNurbs.calcAngleBetweenVectors(pt2 - pt1, pt4 - pt1) < gScaleModelToCurrent && BasicOpenNurbs.calcAngleBetweenVectors(pt3 - pt2, pt1 - pt2) < gScaleModelToCurrent && BasicOpenNurbs.calcAngleBetweenVectors((pt4 - pt3), (pt2 - pt3)) < gScaleModelToCurrent)
                    {
                        double ang = gScaleModelToCurrent;
                        BasicOpenNurbs.calcAngleBetweenVectors(pt1 - pt4, pt3 - pt4);
                    }
                    Plane pTwo = new Plane(pt4, pt2, pt3);
                    // The quad is split only when the normals of the two triangles (1,2,3) and
                    // (4,2,3) differ by more than 30 degrees.
                    var d = BasicOpenNurbs.calcAngleBetweenVectors(pOne.ZAxis, pTwo.ZAxis);
                    // Math.PI / 6.0 is 30 degrees in radians; quads bent less than this stay as
                    // one four-node element.
                    if (d > Math.PI / 6.0)
                    {
                        // The second triangle takes its ID from the next free ID after aNextID, so
                        // the two triangles never share an ID.
                        int feTriNextID = gModel.ModelRegistry.PlateManager.generateNewGuid(aNextID + 1);
                        // Splitting runs along the shorter diagonal, which avoids thin triangles.
                        // With 2-4 = 3.0 and 1-3 = 4.2, the triangles are (1,2,4) and (2,3,4).
                        if (pt2.DistanceTo(pt4) < pt1.DistanceTo(pt3))
                        {
                            fe = new SAP.SAPArea(aNextID, propID, new int[] { nodeID1, nodeID2, nodeID4 });
                            feTri = new SAP.SAPArea(feTriNextID, propID, new int[] { nodeID2, nodeID3, nodeID4 });
                        }
                        else
                        {
                            fe = new SAP.SAPArea(aNextID, propID, new int[] { nodeID1, nodeID2, nodeID3 });
                            feTri = new SAP.SAPArea(feTriNextID, propID, new int[] { nodeID3, nodeID4, nodeID1 });
                        }
                        gModel.ModelRegistry.addArea(fe);
                        gModel.ModelRegistry.addArea(feTri);
                        if (orientNode != null)
                        {
                            feTri.OrientNodeID = orientNode.ID;
                            feTri.Angle = orientAngle;
                        }
                        else if (direction.IsValid)
                            feTri.orientAlong(direction, orientAngle);
                        else
                            feTri.Angle = orientAngle;

                        // The second triangle goes back to the caller through triAdditional. The
                        // caller must register or track it, because the return value is only the
                        // first triangle.
                        triAdditional = feTri;
                        feTri.GroupID = groupID;
                        feTri.Dummy = dummy;
                    }
                    else
                    {
                        fe = new SAP.SAPArea(aNextID, propID, new int[] { nodeID1, nodeID2, nodeID3, nodeID4 });
                        gModel.ModelRegistry.addArea(fe);
                    }
                    if (orientNode != null)
                    {
                        fe.OrientNodeID = orientNode.ID;
                        fe.Angle = orientAngle;
                    }
                    else if (direction.IsValid)
                        fe.orientAlong(direction, orientAngle);
                    else
                        fe.Angle = orientAngle;
                    fe.GroupID = groupID;
                    fe.GroupID = groupID;
                    fe.Dummy = dummy;
                }
                return fe;
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Duplicates a 2D finite element as closely as possible
        /// </summary>
        /// <param name="elem">2D finite element to duplicate</param>
        public static Structure.Elements.IStructFiniteElement duplicateFE(Structure.Elements.IStructFiniteElement elem)
        {
            SAP.SAPArea sa = gModel.ModelRegistry.PlateManager[elem.ID];
            if (sa != null)
                return new SAP.SAPArea(sa);
            return new SAP.SAPArea(elem);
        }

        /// <summary>
        /// Removes a 2D finite element from the model
        /// </summary>
        /// <param name="id">ID of the finite element to remove</param>
        public static void releaseFE(int id)
        {
            SAP.SAPArea fe = gModel.ModelRegistry.PlateManager[id];
            if (fe != null)
            {
                // The node IDs are copied before removal, because the element's own list might not
                // be available afterwards.
                List<int> li = fe.NodeIDs.ToList<int>();
                // Judging from the call order, the element is first removed with false, each
                // corner node is released, and then the element is removed again with true.
                gModel.ModelRegistry.removeArea(fe, false);
                foreach (int n in li)
                    releaseNode(n);
                gModel.ModelRegistry.removeArea(fe, true);
            }
        }
        /// <summary>
        /// Allocates a local axis
        /// </summary>
        /// <param name="loID">ID to start from when allocating the axis</param>
        /// <param name="name">Name of the axis</param>
        /// <param name="plane">Defines the local coordinate system of the axis</param>
        public static IStructAxis allocateAxis(int loID, string name, Plane plane, STRUCTAXISTYPE type)
        {
            amp();
            try
            {
                // An invalid plane makes this return null without adding an axis. The type
                // argument is ignored, since every axis is made Cartesian.
                if (plane.IsValid)
                {
                    int loC = gModel.ModelRegistry.AxisManager.generateNewGuid(loID);
                    StructAxis axis = new StructAxis(loC, "Local axis " + loC.ToString() + " " + name, STRUCTAXISTYPE.CART, plane);
                    gModel.ModelRegistry.AxisManager.Add(axis);
                    return axis;
                }
            }
            catch (Exception) { }
            return null;
        }
        /// <summary>
        /// Removes an axis
        /// </summary>
        /// <param name="id">ID of the axis to remove</param>
        public static void releaseAxis(int id)
        {
            gModel.ModelRegistry.AxisManager.Remove(id, false);
        }

        /// <summary>
        /// Allocates a stage to the model's stages
        /// </summary>
        /// <param name="st">Stage to allocate</param>
        public static int allocateStage(Structure.StructStage st)
        {
            amp();
            int index = st.cGUID;
            // The stage keeps its own index only when that index is positive and no stage is
            // already stored under its ID. Otherwise it gets the first free index from 1 upward.
            if (index <= 0 || gModel.ModelRegistry.StageManager[st.ID] != null)
                st.cGUID = gModel.ModelRegistry.StageManager.generateNewGuid(1);
            gModel.ModelRegistry.StageManager.Add(st);
            return st.cGUID;
        }

        /// <summary>
        /// Releases a stage from the model's stages
        /// </summary>
        /// <param name="id">ID of the stage to release</param>
        public static void releaseStage(int id)
        {
            gModel.ModelRegistry.StageManager.Remove(id, false);
        }
        /// <summary>
        /// Allocates a StructList to the model
        /// </summary>
        /// <param name="type">StructList type</param>
        /// <param name="loiD">Id to start from when allocating the list</param>
        /// <param name="name">Name of the list</param>
        /// <param name="ids">Supplied list of integer ids</param>
        /// <param name="slo">Options for the Selection List</param>
        /// <param name="col">Color of the list</param>
        public static Structure.StructLists.StructList allocateList(Structure.StructLists.StructListType type, int loiD, string name, List<int> ids, Structure.StructLists.SAPListOptions slo, System.Drawing.Color col)
        {
            amp();
            int count = ids.Count;
            Structure.StructLists.StructList sList = null;
            // An empty ID list creates nothing and returns null.
            if (count > 0)
            {
                // The search for a free index always starts at 1 or higher, even when loiD is zero
                // or negative.
                int index = gModel.ModelRegistry.ListManager.generateNewGuid(Math.Max(1, loiD));
                string title = name;
                // An empty name is replaced with a generated title based on the allocated index,
                // for example "Struct List 7".
                if (name == "")
                    title = "Struct List " + index.ToString();
                sList = new Structure.StructLists.StructList(index, title, type, ids);
                sList.updateDef();
                sList.Colour = col;
                if (slo != null)
                    sList.Options = slo;
                gModel.ModelRegistry.ListManager.Add(sList);
            }
            return sList;
        }

        /// <summary>
        /// Expands a supplied StructList and returns the
        /// complete, or expanded list
        /// </summary>
        /// <param name="list">Supplied struct list</param>
        public static List<int> expandList(Structure.StructLists.StructList list)
        {
            amp();
            return list.expandIDs(gModel.ModelRegistry.ListManager);
        }

        /// <summary>
        /// Releases a supplied list from the model
        /// </summary>
        /// <param name="id">Id of the supplied struct list</param>
        public static void releaseList(int id)
        {
            gModel.ModelRegistry.ListManager.Remove(id, false);
        }
        /// <summary>
        /// Adds a copy of the list with the supplied id to the model
        /// </summary>
        /// <param name="id">Id of the list to bake</param>
        public static void bakeList(int id)
        {
            var list = gModel.ModelRegistry.ListManager[id];
            if (list != null)
                gModel.ModelRegistry.ListManager.Add(new Structure.StructLists.StructList(list.cGUID, list.Name, list.Type, list.Def, gModel));
        }
        /// <summary>
        /// Opens the supplied path in the model
        /// </summary>
        /// <param name="path">Supplied path</param>
        public static void remoteOpen(string path)
        {
            if (dj.bnz() != dj.dk.Valid)
            {
                if (aml)
                    amo();
                throw new Exception(ahh.raj(23551) + ae.amh);
            }
            gModel.openFile(path);
        }

        /// <summary>
        /// Tributary areas for beams.  This method removes the load attributed to geometry that would otherwise be closer to other elements
        /// </summary>
        /// <param name="elements">List of potential supports (beams, columns, etc)</param>
        /// <param name="loadings">List of loading surfaces</param>
        /// <param name="cases">List of Load cases to create loads for</param>
        /// <param name="StructureReference">Plane prescribing the global coordinate system for the model</param>
        /// <param name="loadReference">Plane prescribing the global coordinate system for the loads</param>
        /// <param name="maxFaceEdgeCount">Maximum number of face edges to consider</param>
        /// <param name="SIscale">Scale factor for model units to SI units</param>
        /// <param name="optLoadDir">Optional load direction</param>
        /// <param name="projectedAreas">True to consider the projected area of the tributary loads</param>
        /// <param name="areas">List of areas that were separated</param>
        /// <param name="tribAreaPerims">List of profiles of the separated areas</param>
        public static List<Structure.StructLoads.StructLoad> tribAreaLoads(List<Structure.Elements.IStructBeam> elements, List<Brep> loadings, List<Structure.StructLoads.StructLoadCase> cases, Plane StructureReference, Plane loadReference, int maxFaceEdgeCount, double SIscale, Vector3d optLoadDir, bool projectedAreas, List<double> areas, List<Curve> tribAreaPerims)
        {
            string str = "";
            if (dj.bod(ref str) != dj.dk.Valid)
            {
                if (aml)
                    amo();
                throw new Exception(str + ahh.raj(23356) + ae.amh);
            }
            int fc = int.MaxValue;
            // Two or fewer edges means no limit, so every face edge is considered.
            if (maxFaceEdgeCount > 2)
                fc = maxFaceEdgeCount;
            TributaryAnalyser analyser = new TributaryAnalyser(elements, gModel, false, true, true, fc);
            analyser.dan = false;
            List<Structure.StructLoads.StructLoadNode> nodeLoads = analyser.distributeLoads(loadings, cases, StructureReference, loadReference, optLoadDir, projectedAreas, SIscale, tribAreaPerims, areas);
            List<Structure.StructLoads.StructLoad> loads = new List<Structure.StructLoads.StructLoad>(nodeLoads.Count);
            // Load IDs continue on from the highest current ID. For example, if Last is 40, the
            // new loads are numbered 41, 42, and so on.
            int idLoad = gModel.ModelRegistry.LoadManager.Last + 1;
            for (int loadCount = 0; loadCount < nodeLoads.Count; loadCount++)
            {
                Structure.StructLoads.StructLoad ld = nodeLoads[loadCount];
                ld.cGUID = idLoad++;
                gModel.ModelRegistry.LoadManager.Add(ld);
                loads.Add(ld);
            }
            // The perimeters come back in model coordinates and are transformed in place into
            // design-tool coordinates for the caller. Null entries are skipped.
            for (int count = 0; count < tribAreaPerims.Count; count++)
            {
                Curve currCrv = tribAreaPerims[count];
                if (currCrv != null)
                {
                    currCrv.Transform(GGRhino.GGRhino.mXformToCAD);
                    tribAreaPerims[count] = currCrv;
                }
            }
            return loads;
        }

        /// <summary>
        /// Allocates a supplied 'static' Load Case
        /// </summary>
        /// <param name="lc">Supplied load case</param>
        public static int allocateLoadCase(SAP.SAPLoadPattern lc)
        {
            amp();
            SAP.SAPLoadPattern loadCase = lc;
            // The index search begins at the case's own index, or at 1 if that is lower, and the
            // case is renumbered to whatever free index is found.
            int index = gModel.ModelRegistry.LoadPatternManager.generateNewGuid(Math.Max(lc.cGUID, 1));
            loadCase.cGUID = index;
            gModel.ModelRegistry.LoadPatternManager.Add(lc);
            return lc.cGUID;
        }

        /// <summary>
        /// Allocates an analysis case and adds it to its task
        /// </summary>
        /// <param name="ac">Supplied analysis case to assign</param>
        public static int allocateAnalysisCase(SAP.SAPLoadCase ac)
        {
            amp();
            SAP.SAPLoadCase analysisCase = ac;
            int index = gModel.ModelRegistry.LoadCaseManager.generateNewGuid(Math.Max(1, ac.cGUID));
            analysisCase.cGUID = index;
            Structure.StructLoads.StructTask task = gModel.ModelRegistry.TaskManager[ac.TaskID];
            // A case whose task cannot be found is still added to the model, just not to any task.
            if (task != null)
                task.Cases.Add(ac);
            gModel.ModelRegistry.LoadCaseManager.Add(ac);
            return ac.cGUID;
        }

        /// <summary>
        /// Deallocates an analysis case at the supplied index
        /// </summary>
        /// <param name="id">Index to remove</param>
        public static void releaseAnalysisCase(int id)
        {
            gModel.ModelRegistry.LoadCaseManager.Remove(id, false);
        }

        /// <summary>
        /// Deallocates a load case at the supplied index
        /// </summary>
        /// <param name="id">Index to remove</param>
        public static void releaseLoadCase(int id)
        {
            gModel.ModelRegistry.LoadPatternManager.Remove(id, false);
        }
        /// <summary>
        /// Allocates a load case combination to
        /// the database
        /// </summary>
        /// <param name="loID">Id to start from when allocating the combination</param>
        public static Structure.StructLoads.StructLoadCaseCombination allocateCaseCombination(int loID, string name, Structure.StructLoads.StructLoadCaseCombination.Type type, List<Structure.StructLoads.StructAnalysisCase> cases, List<double> casefactors, List<Structure.StructLoads.StructLoadCaseCombination> combos, List<double> comboFactors, string notes)
        {
            Structure.StructLoads.StructLoadCaseCombination loadCombo = new Structure.StructLoads.StructLoadCaseCombination(gModel.ModelRegistry.LoadCaseCombinationManager.generateNewGuid(Math.Max(1, loID)), name, type, cases, casefactors, combos, comboFactors, notes);
            gModel.ModelRegistry.LoadCaseCombinationManager.Add(loadCombo);
            return loadCombo;
        }

        /// <summary>
        /// Removes a load case combination from the backing
        /// database
        /// </summary>
        /// <param name="id">Id of the supplied load combo</param>
        public static void releaseCaseCombination(int id)
        {
            gModel.ModelRegistry.LoadCaseCombinationManager.Remove(id, false);
        }
        /// <summary>
        /// Resets the model database
        /// </summary>
        public static void resetDatabase()
        {
            gModel.ModelRegistry.clear(false);
        }

        /// <summary>
        /// Clears any existing loads that may exist in the database
        /// </summary>
        /// <param name="existing">List of load IDs to remove from the back end database</param>
        public static void clearLoads(List<int> existing)
        {
            int index = 0;
            // The IDs are removed one by one. IDs that are not present are passed through to Remove
            // unchanged.
            while (index < existing.Count)
            {
                gModel.ModelRegistry.LoadManager.Remove(existing[index], false);
                ++index;
            }
        }

        /// <summary>
        /// Allocates a load, gravity
        /// </summary>
        /// <param name="elems">Elements the load applies to</param>
        /// <param name="lc">Load case to apply the load to</param>
        /// <param name="grav">Gravity vector</param>
        public static Structure.StructLoads.StructLoad allocateLoadGravity(string elems, Structure.StructLoads.StructLoadCase lc, Vector3d grav)
        {
            Structure.StructLoads.StructLoad load = new Structure.StructLoads.StructLoadGravity(elems, lc.ID, grav);
            int index = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
            load.cGUID = index;
            gModel.ModelRegistry.LoadManager.Add(load);
            return load;
        }

        /// <summary>
        /// Allocates a load to a node
        /// </summary>
        /// <param name="node">Node to apply the load to</param> 
        /// <param name="lc">Load case to apply the load to</param>
        /// <param name="dir">Point load direction</param>
        /// <param name="moment">Moment</param>
        /// <param name="name">Load name, optional</param>
        public static List<Structure.StructLoads.StructLoad> allocateLoadNode(IStructNode node, Structure.StructLoads.StructLoadCase lc, Vector3d dir, Vector3d moment, string name = "")
        {
            amp();
            List<Structure.StructLoads.StructLoad> loads = new List<Structure.StructLoads.StructLoad>();
            int index = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
            StructLoadNode ld = new StructLoadNode(lc.cGUID, node.ID, dir, moment);
            ld.cGUID = index;
            ld.Name = name;
            loads.Add(ld);
            gModel.ModelRegistry.LoadManager.Add(ld);
            return loads;
        }

        /// <summary>
        /// Allocates a load to a node list
        /// </summary>
        /// <param name="nodes">Node list to apply the load to</param> 
        /// <param name="lc">Load case to apply the load to</param>
        /// <param name="dir">Load direction</param>
        /// <param name="moment">Moment</param>
        /// <param name="name">Load name, optional</param>
        public static List<Structure.StructLoads.StructLoad> allocateLoadNode(Structure.StructLists.IStructList nodes, Structure.StructLoads.StructLoadCase lc, Vector3d dir, Vector3d moment, string name = "")
        {
            amp();
            List<Structure.StructLoads.StructLoad> loads = new List<Structure.StructLoads.StructLoad>();
            int index = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
            // The list definition is expanded into plain node IDs using the model's lists, so
            // nested list references become individual nodes.
            List<int> ids = new Structure.StructLists.StructList(0, "", Structure.StructLists.StructListType.NODE, nodes.Def, gModel).expandIDs(gModel.ModelRegistry.ListManager);
            foreach (int n in ids)
            {
                StructLoadNode ld = new StructLoadNode(lc.cGUID, n, dir, moment);
                ld.cGUID = index;
                ld.Name = name;
                loads.Add(ld);
                gModel.ModelRegistry.LoadManager.Add(ld);
                // The next ID is searched from the one just used, which gives every load its own
                // ID.
                index = gModel.ModelRegistry.LoadManager.generateNewGuid(index);
            }
            return loads;
        }

        /// <summary>
        /// Allocates an Area face pressure load
        /// <param name="area">SAP Area</param>
        /// <param name="lc">Load case to put the load in</param>
        /// <param name="val">Magnitude of the load</param>
        /// <param name="face">Which side of the shell that the pressure influences</param>
        /// </summary>
        public static Structure.StructLoads.StructLoad allocateLoad2dFace(Structure.Elements.IStructFiniteElement area, Structure.StructLoads.StructLoadCase lc, SAP.AreaFace face, double val)
        {
            // The index advanced after Add is never used again, so each call makes a fresh search
            // starting from 1.
            int index = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
            Structure.StructLoads.StructLoad loadArea;
            loadArea = new StructLoadAreaFace(area.ID, lc.cGUID, val, face);
            loadArea.cGUID = index;
            gModel.ModelRegistry.LoadManager.Add(loadArea);
            index = gModel.ModelRegistry.LoadManager.generateNewGuid(index);
            return loadArea;
        }

        /// <summary>
        /// Allocates an Area face pressure load to a list of elements
        /// <param name="elems">SAP Area list</param>
        /// <param name="lc">Load case to put the load in</param>
        /// <param name="val">Magnitude of the load</param>
        /// <param name="face">Which side of the shell that the pressure influences</param>
        /// </summary>
        public static List<Structure.StructLoads.StructLoad> allocateLoad2dFace(Structure.StructLists.IStructList elems, Structure.StructLoads.StructLoadCase lc, SAP.AreaFace face, double val)
        {
            List<Structure.StructLoads.StructLoad> loadList = new List<Structure.StructLoads.StructLoad>();
            int index = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
            List<int> ids = new Structure.StructLists.StructList(0, "", Structure.StructLists.StructListType.ELEMENT, elems.Def, gModel).expandIDs(gModel.ModelRegistry.ListManager);
            foreach (int n in ids)
            {
                Structure.StructLoads.StructLoad loadArea = new StructLoadAreaFace(n, lc.cGUID, val, face);
                loadArea.cGUID = index;
                loadList.Add(loadArea);
                gModel.ModelRegistry.LoadManager.Add(loadArea);
                index = gModel.ModelRegistry.LoadManager.generateNewGuid(index);
            }
            return loadList;
        }

        /// <summary>
        /// Allocates support settlement loads to a node list
        /// </summary>
        /// <param name="nodes">List of StructNode IDs</param>
        /// <param name="lc">Supplied load case to load to</param>
        /// <param name="dir">Load direction</param>
        public static List<Structure.StructLoads.StructLoad> allocateLoadSettlements(Structure.StructLists.IStructList nodes, Structure.StructLoads.StructLoadCase lc, Vector3d dir)
        {
            amp();
            List<Structure.StructLoads.StructLoad> supps = new List<Structure.StructLoads.StructLoad>();
            int lo = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
            // All settlement components share one name, taken from the node list's name.
            string name = "Support settlements " + nodes.Name + "";
            Structure.StructLoads.StructLoadSettlement settlement;
            // Only non-zero components produce settlements, one per axis. A zero vector therefore
            // returns an empty list.
            if (dir.X != 0)
            {
                settlement = new Structure.StructLoads.StructLoadSettlement(name, lc.cGUID, DIRECTION.X, dir.X);
                settlement.cGUID = lo;
                gModel.ModelRegistry.LoadManager.Add(settlement);
                lo = gModel.ModelRegistry.LoadManager.generateNewGuid(lo);
                supps.Add(settlement);
            }
            if (dir.Y != 0)
            {
                settlement = new Structure.StructLoads.StructLoadSettlement(name, lc.cGUID, DIRECTION.Y, dir.Y);
                settlement.cGUID = lo;
                gModel.ModelRegistry.LoadManager.Add(settlement);
                lo = gModel.ModelRegistry.LoadManager.generateNewGuid(lo);
                supps.Add(settlement);
            }
            if (dir.Z != 0)
            {
                settlement = new Structure.StructLoads.StructLoadSettlement(name, lc.cGUID, DIRECTION.Z, dir.Z);
                settlement.cGUID = lo;
                gModel.ModelRegistry.LoadManager.Add(settlement);
                lo = gModel.ModelRegistry.LoadManager.generateNewGuid(lo);
                supps.Add(settlement);
            }
            return supps;
        }

        /// <summary>
        /// Allocates a supplied Joint Displacement to
        /// the backing database
        /// </summary>
        /// <param name="nodes">List of StructNode IDs</param>
        /// <param name="lc">Supplied load case to load to</param>
        /// <param name="dir">Load direction</param>
        public static List<Structure.StructLoads.StructLoad> allocateLoadNodeDisplacement(Structure.StructLists.IStructList nodes, Structure.StructLoads.StructLoadCase lc, Vector3d dir)
        {
            amp();
            List<Structure.StructLoads.StructLoad> list = new List<Structure.StructLoads.StructLoad>();
            List<int> ids = new Structure.StructLists.StructList(0, "", Structure.StructLists.StructListType.NODE, nodes.Def).expandIDs(gModel.ModelRegistry.ListManager);
            foreach (int n in ids)
            {
                // Each displacement searches for a free ID from 1 again, after the previous one
                // has been added, so the IDs stay unique.
                int lo = gModel.ModelRegistry.LoadManager.generateNewGuid(1);
                // The rotational part of the displacement is always zero. Only the translation dir
                // is applied.
                StructLoadNodeDisplacement disp = new StructLoadNodeDisplacement(lc.cGUID, n, dir, new Vector3d());
                disp.cGUID = lo;
                gModel.ModelRegistry.LoadManager.Add(disp);
                list.Add(disp);
            }
            return list;
        }
    }
}
