// A user's script: builds a small model through ggGHUtil, as a script inside Rhino would.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;
using ZenviNia;
using ZenviNia.Structure;
using ZenviNia.Structure.SAP;
using ZenviNia.Structure.StructLoads;

class Program
{
    static void Main()
    {
        ggGHUtil.changeDatabase(1);
        int material = ggGHUtil.allocateMaterial(new StructMaterial(0, "S355"));
        Console.WriteLine("material id: " + material);
        StructObj spring = ggGHUtil.allocateSpringProp(1, "Spring", Color.Blue, 0, false, 1000, 1000, 1000, 0);
        Console.WriteLine("spring property id: " + spring.cxb);
        Console.WriteLine("shell property id: " + ggGHUtil.allocate2dProp(new SAPShell(0, "Slab"), 1));
        SAPGridAxis axis = ggGHUtil.allocateGridAxis(1, "Grid", Plane.WorldXY, STRUCTAXISTYPE.CART, null, null);
        SAPGridLine line = ggGHUtil.allocateGridLine(1, "A", axis.cxb, SAPGridLine.GRIDLINETYPE.General, 0, new LineCurve(Point3d.Origin, new Point3d(0, 10, 0)));
        Console.WriteLine("grid axis id: " + axis.cxb + ", grid line id: " + line.cxb);
        StructLoadCaseCombination combo = ggGHUtil.allocateCaseCombination(1, "ULS", StructLoadCaseCombination.Type.LinearAdditive,
            new List<StructAnalysisCase>(), new List<double>(), new List<StructLoadCaseCombination>(), new List<double>(), "");
        Console.WriteLine("load combination id: " + combo.cxb);
        try
        {
            ggGHUtil.allocateNode(new Point3d(0, 0, 0), null, 1, 0.001, true);
        }
        catch (Exception e)
        {
            Console.WriteLine("allocateNode refused: " + e.Message);
        }
    }
}
