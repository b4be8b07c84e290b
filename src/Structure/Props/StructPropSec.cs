namespace ZenviNia.Structure.Props
{
    public class StructPropSec : StructObj
    {
        public class Parameters
        {
            public int dsd;
            public bool dvl;
        }
        public int MATERIALID;
        public StructBaseProperties dqm;   // profile
        public bool dqt;                   // defined by the profile's dimensions (else by name dqu from a file)
        public string dqu;
        public Parameters drc = new Parameters();

        public StructPropSec(int id, string name, StructMaterial material) : base(id, name) { MATERIALID = material?.cGUID ?? 0; }
        public StructPropSec(StructPropSec p) : base(p)
        {
            if (p == null) return;
            MATERIALID = p.MATERIALID; dqm = p.dqm; dqt = p.dqt; dqu = p.dqu; drc = p.drc;
        }

        // Takes the profile as the section's shape when it has one.
        public bool drw(StructBaseProperties profile, string name, int n)
        {
            if (profile == null || profile.Type == StructBaseProperties.Shape.NONE) return false;
            dqm = profile; dqt = true; dqu = name;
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
