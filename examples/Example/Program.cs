// A user's script: builds a small model through ggGHUtil, as a script inside Rhino would.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using CSiAPIv1;
using Rhino;
using Rhino.Geometry;
using ZenviNia;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructLoads;

class Program
{
    /// <summary>
    /// Runs once from top to bottom. It allocates into the database selected first, then builds and
    /// saves a SAP2000 model through its API, and extracts that model twice. It then bakes and
    /// exports the result, solves it and prints what comes back; the SAP2000 session stays open
    /// until the last line.
    /// </summary>
    static void Main()
    {
        ggGHUtil.changeDatabase(1);
        int material = ggGHUtil.allocateMaterial(new StructMaterial(0, "S355"));
        Console.WriteLine("material id: " + material);
        StructObj spring = ggGHUtil.allocateSpringProp(1, "Spring", Color.Blue, 0, false, 1000, 1000, 1000, 0);
        Console.WriteLine("spring property id: " + spring.cGUID);
        Console.WriteLine("shell property id: " + ggGHUtil.allocate2dProp(new SAPShell(0, "Slab"), 1));
        // The axis returned here supplies the cGUID that ties grid line A to it in the next call.
        SAPGridAxis axis = ggGHUtil.allocateGridAxis(1, "Grid", Plane.WorldXY, STRUCTAXISTYPE.CART, null, null);
        // Grid line A runs 10 units along world Y from the origin.
        SAPGridLine line = ggGHUtil.allocateGridLine(1, "A", axis.cGUID, SAPGridLine.GRIDLINETYPE.General, 0, new LineCurve(Point3d.Origin, new Point3d(0, 10, 0)));
        Console.WriteLine("grid axis id: " + axis.cGUID + ", grid line id: " + line.cGUID);
        // The case list, its factors, the nested-combination list and its factors are all passed
        // empty.
        StructLoadCaseCombination combo = ggGHUtil.allocateCaseCombination(1, "ULS", StructLoadCaseCombination.Type.LinearAdditive,
            new List<StructAnalysisCase>(), new List<double>(), new List<StructLoadCaseCombination>(), new List<double>(), "");
        Console.WriteLine("load combination id: " + combo.cGUID);
        try
        {
            // Any exception from allocateNode is caught and its message printed, so the script
            // goes on to the SAP2000 part whatever the node call does.
            ggGHUtil.allocateNode(new Point3d(0, 0, 0), null, 1, 0.001, true);
        }
        catch (Exception e)
        {
            Console.WriteLine("allocateNode refused: " + e.Message);
        }

        // Play SAP2000's part: put a small frame with a load case into the running program through its API.
        string dir = Path.Combine(Path.GetTempPath(), "ZenviNiaExample");
        Directory.CreateDirectory(dir);
        // Creates the SAP2000 API object from its ProgID through the API's Helper; the next call
        // launches the program with newton, metre and Celsius units.
        cOAPI sap = new Helper().CreateObjectProgID("CSI.SAP2000.API.SapObject");
        sap.ApplicationStart(eUnits.N_m_C);
        cSapModel sm = sap.SapModel;
        // The ref strings receive the names SAP2000 gives the two points and the frame, and those
        // names are what the later calls pass.
        string a = "", b = "", f = "";
        // Six trues restrain all three translations and all three rotations.
        bool[] fix = { true, true, true, true, true, true };
        sm.PointObj.AddCartesian(0, 0, 0, ref a);
        // With metre units the two points make a 3 m vertical member starting at the origin.
        sm.PointObj.AddCartesian(0, 0, 3, ref b);
        // Only point a, at the origin, is restrained, so the top of the member is free.
        sm.PointObj.SetRestraint(a, ref fix);
        sm.FrameObj.AddByPoint(a, b, ref f);
        // The third argument is the self-weight multiplier, 1 here.
        sm.LoadPatterns.Add("DEAD", eLoadPatternType.Dead, 1);
        string sdb = Path.Combine(dir, "frame.sdb");
        // The saved path is reused below, so the second extraction reads this same model from
        // disk.
        sm.File.Save(sdb);

        var nodes = new List<StructNode>(); var beams = new List<IStructBeam>(); var areas = new List<SAPArea>();
        var mats = new List<StructMaterial>(); var secs = new List<StructPropSec>(); var props = new List<Struct2DProp>();
        var lists = new List<StructList>(); var patterns = new List<SAPLoadPattern>(); var cases = new List<SAPLoadCase>();
        var combos = new List<StructLoadCaseCombination>();
        // Takes no file path, unlike extractModel below, and fills the lists passed in; the counts
        // printed next are read from them.
        ggGHUtil.extractModelCOM(nodes, beams, areas, mats, secs, props, lists, patterns, cases, combos);
        Console.WriteLine("extracted from SAP2000: " + nodes.Count + " nodes, " + beams.Count + " frames, " + cases.Count + " load cases");

        // Load the same model into the active database, bake its frames into the document and write it.
        nodes.Clear(); beams.Clear(); cases.Clear();
        // Only nodes, beams and cases were emptied before this call; the other lists still hold
        // what the first extraction put in them.
        ggGHUtil.extractModel(sdb, true, nodes, beams, areas, mats, secs, props, lists, patterns, cases, combos);
        foreach (IStructBeam beam in beams)
            Console.WriteLine("baked frame " + beam.ID + " as " + ggGHUtil.bakeElement(RhinoDoc.ActiveDoc, (IStructElement)beam));
        string doc = Path.Combine(dir, "model.3dm");
        // Write returns whether the 3dm file was written, and the object count is read after the
        // baking above.
        Console.WriteLine("document written: " + RhinoDoc.ActiveDoc.Write(doc) + " (" + RhinoDoc.ActiveDoc.Objects.Count + " objects)");
        Console.WriteLine("IFC written: " + ggGHUtil.ExportToIFC(ZenviNia.Ifc.ModelView.Ifc4DesignTransfer, Path.Combine(dir, "model.ifc"), new StructureAnalysisModel.ConvertToIfcOptions()));
        Console.WriteLine("DSTV written: " + ggGHUtil.ExportToDSTV(Path.Combine(dir, "model.nc1")));

        // Solve and query the displacement of the nodes.
        var options = new StructureAnalysisModel.SolveOptions();
        // The cases solved are those from the second extraction.
        options.Cases.AddRange(cases);
        var ids = nodes.ConvertAll(n => n.ID);
        // cases[0] throws when no load case was extracted; the single extract is built from every
        // extracted node id and the first case's id.
        var extracts = new List<ResultsExtract> { ggGHUtil.createResultNodeDisp(ids, cases[0].ID, false) };
        // results holds one inner list to pair with the single extract, and results[0] is what
        // gets printed below.
        var results = new List<List<object>> { new List<object>() };
        string log = "";
        ggGHUtil.solve(new StructureAnalysisModel.BakeOptions { DocumentPath = Path.Combine(dir, "solved.sdb") }, true, options, extracts, results, ref log);
        foreach (object row in results[0])
            Console.WriteLine("node displacement: " + row);
        // Closes SAP2000 without saving, after every read of the model is done.
        sap.ApplicationExit(false);
    }
}
