/*
 * Gives the scale factor and scaling transforms between the active Rhino document's unit system
 * and the unit of ggGHUtil.gModel, all recomputed on every read. It also holds a single shared
 * GGRhinoUtil whose ChangeState carries one suppression flag.
 */
using Rhino;
using Rhino.Geometry;
using ZenviNia.Structure;

namespace ZenviNia.GGRhino
{
    // Scale and transforms between the active document's units and the active model's units.
    internal static class GGRhino
    {
        /// <summary>
        /// Metres when there is no model or LengthToMeters is exactly 1; any other value gives
        /// millimetres.
        /// </summary>
        static UnitSystem modelUnit => ggGHUtil.gModel == null || ggGHUtil.gModel.LengthToMeters == 1 ? UnitSystem.Meters : UnitSystem.Millimeters;
        /// <summary>
        /// Converts document units to model units: a millimetre document with a metre model gives
        /// 0.001, and mScaleToCAD then gives 1000.
        /// </summary>
        internal static double mScaleFromCAD => RhinoMath.UnitScale(RhinoDoc.ActiveDoc.ModelUnitSystem, modelUnit);
        internal static double mScaleToCAD => 1 / mScaleFromCAD;
        internal static Transform mXformFromCAD => Transform.Scale(Point3d.Origin, mScaleFromCAD);
        internal static Transform mXformToCAD => Transform.Scale(Point3d.Origin, mScaleToCAD);
    }
}

namespace ZenviNia
{
    internal class GGRhinoUtil
    {
        internal class ChangeSuppression
        {
            bool suppressed;
            internal bool isSuppressed() => suppressed;
            internal void suppress() => suppressed = true;
            internal bool Suppressed { set { suppressed = value; } }
        }
        internal static GGRhinoUtil Instance { get; } = new GGRhinoUtil();
        internal ChangeSuppression ChangeState = new ChangeSuppression();
    }
}
