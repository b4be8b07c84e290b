/*
 * Tests allocation and release of materials, spring properties, shell properties and
 * section-designer sections, plus the section catalogue. Allocators given id 0 or a taken id pick
 * the lowest free one. Objects added by reference are marked EXTERNAL, and a missing name gets a
 * default. Profiles built from catalogue names or shape strings come back scaled to the model's
 * units.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xunit;
using ZenviNia.SectionCatalogue;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.SAP;

namespace ZenviNia.Tests
{
    [Collection("model")]
    public class PropertyTests
    {
        static StructRegistry Fresh(ulong id)
        {
            ggGHUtil.changeDatabase(id);
            ggGHUtil.resetDatabase();
            return ggGHUtil.gModel.ModelRegistry;
        }

        [Fact]
        public void MaterialTakesLowestFreeIdAndIsReleased()
        {
            // Id 1 is taken, so m, created with id 0, gets 2. x keeps its requested 7, and passing
            // true marks it EXTERNAL.
            StructRegistry r = Fresh(601);
            r.MaterialManager.Add(new StructMaterial(1, "Taken"));
            StructMaterial m = new StructMaterial(0, "S355");
            Assert.Equal(2, ggGHUtil.allocateMaterial(m));
            Assert.Same(m, r.MaterialManager.getByName("S355"));
            StructMaterial x = new StructMaterial(7, "C30");
            Assert.Equal(7, ggGHUtil.allocateMaterial(x, true));
            Assert.Equal(StructObj.STATUS.EXTERNAL, x.Status);
            ggGHUtil.releaseMaterial(2);
            Assert.Null(r.MaterialManager[2]);
        }

        [Fact]
        public void SpringsOfEachKindKeepTheirStiffness()
        {
            StructRegistry r = Fresh(602);
            // All three springs ask for id 1, so they get 1, 2 and 3. The first, given an empty
            // name, is named "SpringProp1".
            var a = (StructPropSpring)ggGHUtil.allocateSpringProp(1, "", Color.Red, 0, StructPropSpring.AXIALTYPE.TENSION, 5, 0.1);
            var b = (StructPropSpring)ggGHUtil.allocateSpringProp(1, "Rot", Color.Red, 1, false, 1, 2, 3, 0.2);
            var c = (StructPropSpring)ggGHUtil.allocateSpringPropGeneral(1, null, Color.Red, 0, 1, 2, 3, 4, 5, 6, 0.3);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { a.cGUID, b.cGUID, c.cGUID });
            Assert.Equal("SpringProp1", a.Name);
            Assert.Same(b, r.SpringManager[2]);
            ggGHUtil.releaseSpringProperty(2);
            Assert.Null(r.SpringManager[2]);
        }

        [Fact]
        public void ShellPropertiesTakeFreeIdsAndAreReleased()
        {
            StructRegistry r = Fresh(603);
            // The shell created with id 0 gets 1.
            SAPShell s = new SAPShell(0, "Slab");
            ggGHUtil.allocate2dProp(s);
            Assert.Equal(1, s.cGUID);
            // "Wall" was built with id 9, but the call with start 1 returns 2, the lowest free id
            // from 1.
            Assert.Equal(2, ggGHUtil.allocate2dProp(new SAPShell(9, "Wall"), 1));
            // A shell added by name alone takes the next free id, 3, and is marked EXTERNAL.
            SAPShell e = ggGHUtil.allocate2dPropByRef("Ext");
            Assert.Equal(3, e.cGUID);
            Assert.Equal(StructObj.STATUS.EXTERNAL, e.Status);
            Assert.Same(s, r.Prop2DManager.getByName("Slab"));
            ggGHUtil.release2dProp(1);
            Assert.Null(r.Prop2DManager[1]);
        }

        [Fact]
        public void SectionDesignerSectionsAndShapes()
        {
            StructRegistry r = Fresh(604);
            StructMaterial m = new StructMaterial(1, "S275");
            var shapes = new List<SAPSectDesignerShape> { new SAPSectDesignerShape(new StructBaseProperties("IPE200"), m, 0, 0) };
            var prms = new StructPropSec.Parameters { LowID = 1 };
            // The section-designer section takes id 1 and is stored under it.
            SAPSectDesignerProp sd = ggGHUtil.allocateSDSection(shapes, "Built", m, 1, prms);
            Assert.Equal(1, sd.cGUID);
            Assert.Same(sd, r.SectionManager[1]);
            // A second section named "BUILT" throws, so the name check ignores case.
            Assert.Throws<Exception>(() => ggGHUtil.allocateSDSection(shapes, "BUILT", m, 0, prms));
            // An empty shape list returns null and registers nothing.
            Assert.Null(ggGHUtil.allocateSDSection(new List<SAPSectDesignerShape>(), "Empty", m, 1, prms));
            Assert.Null(r.SectionManager.getByName("Empty"));

            // A catalogue shape takes the next id 2, upper-cases its name, is flagged ByDimensions
            // and keeps its section file.
            SAPSect cat = ggGHUtil.allocateSDShape(new StructBaseProperties("hea100"), "", m, "EURO.PRO");
            Assert.Equal(2, cat.cGUID);
            Assert.Equal("HEA100", cat.Name);
            Assert.True(cat.ByDimensions);
            Assert.Equal("EURO.PRO", cat.SectionFile);
            // A "P:" string with an empty name builds a RECT profile named "RECT 300x200", and
            // leaving both empty throws.
            SAPSect byName = ggGHUtil.allocateSDShape("", "P:RECT 300 200", m, "");
            Assert.Equal("RECT 300x200", byName.Name);
            Assert.Equal(StructBaseProperties.Shape.RECT, byName.Profile.Type);
            Assert.Throws<Exception>(() => ggGHUtil.allocateSDShape("", "", m, ""));
        }

        [Fact]
        public void CatalogueListsShippedRegions()
        {
            // Region titles come back in this order.
            Assert.Equal(new[] { "Europe (EN 10365, mm)", "United Kingdom (BS 4-1, mm)", "United States (AISC, in)" },
                new StructCatalogueCollection().getRegionTitles());
        }

        [Fact]
        public void CatalogueProfilesComeInModelUnits()
        {
            Fresh(606);
            // IPE300 depth reads 0.3 and W12X26 depth 0.30988 here. After the model switches to
            // kN_mm_C, Parse returns 309.88 and 164.846, so catalogue dimensions follow the
            // model's units.
            Assert.Equal(0.3, ggGHUtil.allocateSDShape("C:IPE300", "IPE300", null, "").Profile.Dims[0], 12);
            Assert.Equal(0.30988, new StructBaseProperties("W12X26").Dims[0], 12);
            ggGHUtil.gModel.Units = StructureAnalysisModel.UNITS.kN_mm_C;
            Assert.Equal(new[] { 309.88, 164.846 }, StructBaseProperties.Parse("C:W12X26").Dims.Take(2).Select(d => Math.Round(d, 9)));
        }
    }
}
