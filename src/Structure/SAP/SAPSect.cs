/*
 * Section property types for SAP2000: plain frame sections with an integration point and optional
 * section file, link, tendon and auto-select variants, section-designer sections built from placed
 * profile shapes, and a shell property. The copy constructor and cardinalOf carry a section's
 * integration point through to the API's numbered insertion point.
 */
using System.Collections.Generic;
using ZenviNia.Structure.Props;

namespace ZenviNia.Structure.SAP
{
    public class SAPSect : StructPropSec
    {
        // SAP2000's insertion points, numbered as the API numbers them
        public enum Cardinal
        {
            /// <summary>
            /// Starts at 1 so each member equals the API's number, from BOTTOM_LEFT as 1 through
            /// SHEAR_CENTER as 11.
            /// </summary>
            BOTTOM_LEFT = 1, BOTTOM_CENTER, BOTTOM_RIGHT, MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT,
            TOP_LEFT, TOP_CENTER, TOP_RIGHT, CENTROID, SHEAR_CENTER
        }
        public ggPropSec.IntegrationPoints IP;
        public string SectionFile;

        public SAPSect(StructPropSec p) : base(p)
        {
            // Only a SAPSect source brings its integration point and section file; any other
            // section leaves them at their defaults.
            if (p is SAPSect s) { IP = s.IP; SectionFile = s.SectionFile; }
        }
        public SAPSect(int id, string name, StructMaterial material) : base(id, name, material) { }

        public static Cardinal cardinalOf(ggPropSec.IntegrationPoints ip)
        {
            switch (ip)
            {
                case ggPropSec.IntegrationPoints.TOP: return Cardinal.TOP_CENTER;
                case ggPropSec.IntegrationPoints.BOTTOM: return Cardinal.BOTTOM_CENTER;
                case ggPropSec.IntegrationPoints.LEFT: return Cardinal.MIDDLE_LEFT;
                case ggPropSec.IntegrationPoints.RIGHT: return Cardinal.MIDDLE_RIGHT;
                case ggPropSec.IntegrationPoints.SHEAR_CENTER: return Cardinal.SHEAR_CENTER;
                // Any integration point not listed above, centroid included, maps to CENTROID
                // (10).
                default: return Cardinal.CENTROID;
            }
        }
    }

    public class SAPSectLink : SAPSect
    {
        public SAPSectLink(int id, string name, StructMaterial material = null) : base(id, name, material) { }
    }

    public class SAPSectTendon : SAPSect
    {
        public SAPSectTendon(int id, string name, StructMaterial material = null) : base(id, name, material) { }
    }

    public class SAPAutoSelect : SAPSect
    {
        public enum Type { STEEL, ALUMINUM, COLD_FORMED }
        public List<StructPropSec> Candidates;
        public int Start;
        public string Notes;
        public Type Kind;

        /// <summary>
        /// The id is 0 and the material null; initialIndex is stored as Start without being checked
        /// against the candidate list.
        /// </summary>
        public SAPAutoSelect(string name, List<StructPropSec> candidates, int initialIndex, string notes, Type type) : base(0, name, null)
        {
            Candidates = candidates; Start = initialIndex; Notes = notes; Kind = type;
        }
    }

    public class SAPSectDesignerShape
    {
        public StructBaseProperties Profile;
        public int MATERIALID;
        public double X, Y;   // centre in the section plane

        public SAPSectDesignerShape(StructBaseProperties profile, StructMaterial material, double x, double y)
        {
            // Keeps only the material's id, 0 when no material is given, not the material object.
            Profile = profile; MATERIALID = material?.cGUID ?? 0; X = x; Y = y;
        }
    }

    public class SAPSectDesignerProp : SAPSect
    {
        // SAP2000's section designer design types, numbered as the API numbers them
        public enum DesignType { NO_DESIGN, GENERAL_STEEL, CONCRETE_COLUMN_CHECK, CONCRETE_COLUMN_DESIGN }
        public DesignType Design;
        public List<SAPSectDesignerShape> Shapes;

        public SAPSectDesignerProp(int id, string name, StructMaterial material, DesignType type, Parameters prms, List<SAPSectDesignerShape> shapes)
            : base(id, name, material)
        {
            // Params is the base class's field; the shapes list is held by reference, so later
            // changes to the caller's list show here.
            Design = type; Params = prms; Shapes = shapes;
        }
    }

    public class SAPShell : Struct2DProp
    {
        public SAPShell(int id, string name) : base(id, name) { }
    }
}
