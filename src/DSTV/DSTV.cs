using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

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
            public int Quantity = 1;
            public double Length;
        }
        public List<Part> Parts = new List<Part>();

        static readonly string[,] codes = { { "CHS", "RO" }, { "RHS", "M" }, { "SHS", "M" }, { "IPE", "I" }, { "HE", "I" }, { "UB", "I" }, { "UC", "I" },
            { "W", "I" }, { "UPN", "U" }, { "UPE", "U" }, { "PFC", "U" }, { "C", "U" }, { "L", "L" }, { "T", "T" } };

        internal static string Code(string profile)
        {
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
                string len = p.Length.ToString("0.00", CultureInfo.InvariantCulture);
                // order, drawing, phase, piece, steel quality, quantity, profile, profile code, length, saw length,
                // height, flange width, flange thickness, web thickness, radius, weight/m, paint surface/m, 4 end cuts
                string[] st = { "1", "1", "1", p.Piece, p.Material ?? "", p.Quantity.ToString(), p.Profile ?? "", Code(p.Profile), len, len };
                sb.Append("ST\n");
                foreach (string v in st.Concat(Enumerable.Repeat("0.00", 11)))
                    sb.Append("  ").Append(v).Append('\n');
                sb.Append("EN\n");
            }
            return ggBasic.writeFile(path, sb.ToString());
        }
    }
}
