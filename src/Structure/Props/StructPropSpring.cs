/*
 * Spring property holding twelve stiffness values in K together with an axis flag, a type and
 * damping. Each public constructor first runs the private one for the shared fields, then fills K
 * in its own way.
 */
using System.Drawing;

namespace ZenviNia.Structure.Props
{
    public class StructPropSpring : StructObj
    {
        public enum AXIALTYPE { LINEAR, COMPRESSION, TENSION }
        public enum TYPE { LINEAR, COMPRESSION, TENSION, GENERAL }
        public int Axis;           // 0 local, else global
        public TYPE Type;
        // U1 U2 U3 R1 R2 R3, each followed or preceded by its coupling slot, as the constructors pass them
        public double[] K = new double[12];
        public double Damping;

        StructPropSpring(int id, string name, Color col, int axis, TYPE type, double damping) : base(id, name)
        {
            Colour = col; Axis = axis; Type = type; Damping = damping;
        }

        public StructPropSpring(int id, string name, Color col, int axis, TYPE type, double stiffness, double damping)
            : this(id, name, col, axis, type, damping)
        {
            // Only the first slot is set; the other eleven stay zero.
            K[0] = stiffness;
        }

        public StructPropSpring(int id, string name, Color col, int axis, bool translational,
            double a, double b, double c, double d, double e, double f, double damping)
            : this(id, name, col, axis, TYPE.LINEAR, damping)
        {
            // The six values fill slots 0 to 5 when translational, else 6 to 11; a rotational
            // spring puts a at K[6] and f at K[11]. The type is always LINEAR here.
            new[] { a, b, c, d, e, f }.CopyTo(K, translational ? 0 : 6);
        }

        public StructPropSpring(int id, string name, Color col, int axis, TYPE type, double a, double b, double c, double d,
            double e, double f, double g, double h, double i, double j, double k, double l, double damping)
            : this(id, name, col, axis, type, damping)
        {
            // Replaces the array with the twelve values in argument order.
            K = new[] { a, b, c, d, e, f, g, h, i, j, k, l };
        }
    }
}
