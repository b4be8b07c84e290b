// Stand-in for the Rhino host (RhinoCommon's RhinoDoc and RhinoApp), backed by Rhino3dm's File3dm; not Rhino itself.
using System;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Rhino
{
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();
        public File3dm File { get; } = new File3dm();
        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180;
        public UnitSystem ModelUnitSystem
        {
            get { return File.Settings.ModelUnitSystem; }
            set { File.Settings.ModelUnitSystem = value; }
        }
        public File3dmObjectTable Objects => File.Objects;
        public File3dmLayerTable Layers => File.AllLayers;
        public RhinoDoc() { ModelUnitSystem = UnitSystem.Meters; }
        public bool Write(string path) => File.Write(path, 8);
    }

    public static class RhinoApp
    {
        /// <summary>
        /// Writes to the console here, whereas RhinoApp.Write in Rhino writes to the command
        /// history.
        /// </summary>
        public static void Write(string message) => Console.Write(message);
    }
}

namespace Rhino.Geometry
{
    public static class CurveLength
    {
        // Measures the curve by sampling, as Rhino3dm's Curve has no length functions.
        public static Point3d PointAtNormalizedLength(this Curve c, double t)
        {
            // Length comes from a 256-segment polyline, so the point only approximates Rhino's
            // exact normalized-length point.
            const int n = 256;
            Point3d[] p = new Point3d[n + 1];
            double[] l = new double[n + 1];
            for (int i = 0; i <= n; i++)
            {
                p[i] = c.PointAt(c.Domain.ParameterAt(i / (double)n));
                if (i > 0) l[i] = l[i - 1] + p[i].DistanceTo(p[i - 1]);
            }
            double target = Math.Max(0, Math.Min(1, t)) * l[n];
            for (int i = 1; i <= n; i++)
                if (l[i] >= target)
                {
                    double s = l[i] > l[i - 1] ? (target - l[i - 1]) / (l[i] - l[i - 1]) : 0;
                    return c.PointAt(c.Domain.ParameterAt((i - 1 + s) / n));
                }
            return p[n];
        }
    }
}

namespace Rhino.Input.Custom { }
namespace Rhino.Render.ChangeQueue { }
