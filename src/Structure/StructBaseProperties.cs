/*
 * Turns profile text or a catalogue name into a shape with dimensions and writes it back as text.
 * Parse checks the shape name and dimension count against the dims table. Of builds through Parse,
 * so the same checks apply. Catalogue lookups scale dimensions into the current model's length
 * unit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenviNia.SectionCatalogue;

namespace ZenviNia.Structure
{
    // A section profile: a shape and its dimensions. Written as text, ProfilePrefix + "SHAPE d1 d2 ..." is a
    // profile by dimensions and CataloguePrefix + "NAME" a section of the shipped catalogue.
    public class StructBaseProperties
    {
        public enum Shape { NONE, I, CHANNEL, ANGLE, TEE, RECT, BOX, PIPE, CIRCLE }
        /// <summary>
        /// Gives the dimension count for each Shape, indexed by its ordinal; NONE's -1 would need
        /// zero words, which Parse rejects first, so NONE never parses.
        /// </summary>
        static readonly int[] dims = { -1, 4, 4, 3, 4, 2, 3, 2, 1 };
        public const string ProfilePrefix = "P:", CataloguePrefix = "C:";
        public Shape Type;
        public double[] Dims = new double[0];
        public string Title;
        internal bool cat;

        StructBaseProperties() { }

        // A profile text or a catalogue section name; otherwise a profile with only a title.
        public StructBaseProperties(string name)
        {
            // With neither valid profile text nor a catalogue match, the object keeps Type NONE,
            // no dimensions and the raw name as its title.
            StructBaseProperties p = Parse(name) ?? find(name);
            Title = name;
            if (p == null) return;
            Type = p.Type; Dims = p.Dims; Title = p.Title; cat = p.cat;
        }

        public override string ToString()
        {
            // Dimensions use round-trip format, so RECT [0.3, 0.5] writes P:RECT 0.3 0.5, which
            // parses back to the same values.
            return cat ? CataloguePrefix + Title : ProfilePrefix + Type + " " + string.Join(" ", Dims.Select(f));
        }

        public static StructBaseProperties Parse(string s)
        {
            if (s == null) return null;
            if (s.StartsWith(CataloguePrefix)) return find(s.Substring(CataloguePrefix.Length));
            if (!s.StartsWith(ProfilePrefix)) return null;
            string[] w = s.Substring(ProfilePrefix.Length).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Shape t;
            // The letter check stops Enum.TryParse from accepting a number such as 5 as a shape
            // ordinal; P:RECT 0.3 0.5 passes with 3 words against RECT's count of 2.
            if (w.Length == 0 || !char.IsLetter(w[0][0]) || !Enum.TryParse(w[0], true, out t) || w.Length != dims[(int)t] + 1)
                return null;
            double[] d = new double[w.Length - 1];
            // Each dimension must parse in invariant culture and be greater than zero; NaN fails
            // the > 0 test too.
            for (int i = 0; i < d.Length; i++)
                if (!double.TryParse(w[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out d[i]) || !(d[i] > 0))
                    return null;
            return new StructBaseProperties { Type = t, Dims = d, Title = t + " " + string.Join("x", d.Select(f)) };
        }

        static string f(double d) => d.ToString("R", CultureInfo.InvariantCulture);

        internal static StructBaseProperties Of(Shape t, IEnumerable<double> d) => Parse(ProfilePrefix + t + " " + string.Join(" ", d.Select(f)));

        // A catalogue section in the active model's length unit.
        static StructBaseProperties find(string name)
        {
            // Searches every region's tables anew on each call and returns a copy of the first
            // case-insensitive title match; each dimension is multiplied by r.unit over
            // LengthToMeters, so with 0.001 and 1 a 300 becomes 0.3.
            foreach (StructRegCollection r in new StructCatalogueCollection().Regions.Values)
                foreach (StructBaseProperties p in r.tables.Values.SelectMany(t => t))
                    if (string.Equals(p.Title, name, StringComparison.OrdinalIgnoreCase))
                        return new StructBaseProperties { Type = p.Type, Dims = p.Dims.Select(d => d * (r.unit / (ggGHUtil.gModel?.LengthToMeters ?? 1))).ToArray(), Title = p.Title, cat = true };
            return null;
        }
    }
}
