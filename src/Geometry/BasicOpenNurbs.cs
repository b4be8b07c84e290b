using System;
using Rhino.Geometry;

namespace ZenviNia.Geometry
{
    public class BasicOpenNurbs
    {
        // Angle in radians between two vectors, 0 when either is zero.
        public static double calcAngleBetweenVectors(Vector3d a, Vector3d b) => Math.Atan2(Vector3d.CrossProduct(a, b).Length, a * b);
    }
}
