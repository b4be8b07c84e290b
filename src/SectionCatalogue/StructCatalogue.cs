/*
 * Builds the section catalogue from a text resource embedded in the assembly, reading it one line
 * at a time. A region line opens a region, a table line opens a named table of one shape inside
 * the current region, and every other line becomes a profile added to the current table. The
 * finished map, sorted by region key, replaces settingsRegCollections only after the whole
 * resource has been read, so a parse failure leaves the earlier value in place.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ZenviNia.Structure;

namespace ZenviNia.SectionCatalogue
{
    public class StructRegCollection
    {
        public string title;
        public double unit;
        public Dictionary<string, List<StructBaseProperties>> tables = new Dictionary<string, List<StructBaseProperties>>();
    }

    public partial class StructCatalogueCollection
    {
        // Reads the shipped Catalogue.txt: "region KEY METRES-PER-UNIT Title", "table NAME SHAPE", then "NAME d1 d2 ..." rows.
        void fillCatalogueCollection()
        {
            var regions = new SortedDictionary<string, StructRegCollection>();
            StructRegCollection reg = null;
            string shape = null;
            List<StructBaseProperties> table = null;
            using (var r = new StreamReader(typeof(StructCatalogueCollection).Assembly.GetManifestResourceStream("ZenviNia.SectionCatalogue.Catalogue.txt")))
                for (string l; (l = r.ReadLine()) != null;)
                {
                    // Splits into at most four words, so a region title keeps its inner spaces as
                    // the last word.
                    string[] w = l.Trim().Split(new[] { ' ' }, 4);
                    // Blank lines, lone words and lines starting with # are skipped.
                    if (w.Length < 2 || w[0].StartsWith("#"))
                        continue;
                    if (w[0] == "region")
                        regions[w[1]] = reg = new StructRegCollection { title = w.Length > 3 ? w[3] : w[1], unit = double.Parse(w[2], CultureInfo.InvariantCulture) };
                    else if (w[0] == "table")
                    {
                        // Relies on a region line having come before, since reg starts as null.
                        reg.tables[w[1]] = table = new List<StructBaseProperties>();
                        shape = w[2];
                    }
                    else
                    {
                        // The row's name is cut off and its dimension text is parsed behind
                        // ProfilePrefix and the current shape; a row "A 1 2" under shape S is
                        // parsed as ProfilePrefix + "S  1 2".
                        StructBaseProperties p = StructBaseProperties.Parse(StructBaseProperties.ProfilePrefix + shape + " " + l.Trim().Substring(w[0].Length));
                        if (p == null)
                            throw new InvalidDataException("Catalogue.txt: " + l);
                        // The name cut off above becomes the Title.
                        p.Title = w[0];
                        p.cat = true;
                        table.Add(p);
                    }
                }
            settingsRegCollections = regions;
        }
    }
}
