/*
 * Section and 2D property records that refer to a material by its id. A frame section is either
 * defined by a profile's dimensions or named from a file, and setProfile switches it to the
 * profile form.
 */
namespace ZenviNia.Structure.Props
{
    public class StructPropSec : StructObj
    {
        public class Parameters
        {
            public int LowID;
            public bool dvl;
        }
        public int MATERIALID;
        public StructBaseProperties Profile;
        public bool ByDimensions;   // defined by the profile's dimensions (else by name FileSectionName from a file)
        public string FileSectionName;
        public Parameters Params = new Parameters();

        /// <summary>
        /// A null material stores material id 0.
        /// </summary>
        public StructPropSec(int id, string name, StructMaterial material) : base(id, name) { MATERIALID = material?.cGUID ?? 0; }
        public StructPropSec(StructPropSec p) : base(p)
        {
            if (p == null) return;
            // Profile and Params are assigned, not duplicated, so the copy shares both objects
            // with its source; a null source leaves the defaults.
            MATERIALID = p.MATERIALID; Profile = p.Profile; ByDimensions = p.ByDimensions; FileSectionName = p.FileSectionName; Params = p.Params;
        }

        // Takes the profile as the section's shape when it has one.
        public bool setProfile(StructBaseProperties profile, string name, int n)
        {
            // A null profile, or one whose shape is NONE, is refused with false and leaves the
            // section as it was.
            if (profile == null || profile.Type == StructBaseProperties.Shape.NONE) return false;
            Profile = profile; ByDimensions = true; FileSectionName = name;
            return true;
        }
    }

    public class Struct2DProp : StructObj
    {
        public int MATERIALID;
        public Struct2DProp() { }
        public Struct2DProp(int id, string name) : base(id, name) { }
    }

    public static class ggPropSec
    {
        public enum IntegrationPoints { CENTROID, TOP, BOTTOM, LEFT, RIGHT, SHEAR_CENTER }
    }
}
