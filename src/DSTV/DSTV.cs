using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ZenviNia.Structure;

namespace ZenviNia.DSTV
{
    /// <summary>
    /// Steel parts written in DSTV NC1 form, one ST block (header) and EN per part.
    /// </summary>
    public class DatabaseDSTV
    {
        public class Part
        {
            public string Piece, Material, Profile;
            public StructBaseProperties.Shape Shape;
            public int Quantity = 1;
            public double Length;
            public double[] Section = new double[0];   // mm: height, flange width, flange thickness, web thickness
        }
        public List<Part> Parts = new List<Part>();

        static readonly string[,] codes = { { "CHS", "RO" }, { "RHS", "M" }, { "SHS", "M" }, { "IPE", "I" }, { "HE", "I" }, { "UB", "I" }, { "UC", "I" },
            { "W", "I" }, { "UPN", "U" }, { "UPE", "U" }, { "PFC", "U" }, { "C", "U" }, { "L", "L" }, { "T", "T" } };

        // which of a profile's dimensions give the height, flange width, flange thickness and web thickness, by shape
        static readonly string[] slots = { "", "0123", "0123", "0122", "0123", "01", "0122", "0011", "00" };
        internal static double[] Section(StructBaseProperties p, double toMm) => p == null ? new double[0] : slots[(int)p.Type].Select(c => p.Dims[c - '0'] * toMm).ToArray();

        // by the profile's shape where the section holds one, else by the name's prefix
        static readonly string[] shapes = { "", "I", "U", "L", "T", "B", "M", "RO", "RU" };
        internal static string Code(string profile, StructBaseProperties.Shape shape)
        {
            if (shape != StructBaseProperties.Shape.NONE)
                return shapes[(int)shape];
            for (int i = 0; i < codes.GetLength(0); i++)
                if ((profile ?? "").StartsWith(codes[i, 0], StringComparison.OrdinalIgnoreCase))
                    return codes[i, 1];
            return "SO";
        }

        public bool WriteFile(string path)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Part p in Parts)
            {
                // order, drawing, phase, piece, steel quality, quantity, profile, profile code, length,
                // height, flange width, flange thickness, web thickness, radius, weight/m, paint surface/m, 4 end cuts
                string[] st = { "1", "1", "1", p.Piece, p.Material ?? "", p.Quantity.ToString(), p.Profile ?? "", Code(p.Profile, p.Shape) };
                sb.Append("ST\n");
                foreach (string v in st.Concat(p.Section.Prepend(p.Length).Concat(Enumerable.Repeat(0.0, 11 - p.Section.Length)).Select(d => d.ToString("0.00", CultureInfo.InvariantCulture))))
                    sb.Append("  ").Append(v).Append('\n');
                sb.Append("EN\n");
            }
            return ggBasic.writeFile(path, sb.ToString());
        }
    }
}
