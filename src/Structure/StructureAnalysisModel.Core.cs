namespace ZenviNia.Structure
{
    public partial class StructureAnalysisModel
    {
        public enum UNITS { N_m_C, kN_m_C, N_mm_C, kN_mm_C }
        internal ulong DatabaseID;
        internal bool bxu;
        internal bool UpdateTag;
        internal UNITS Units;
        internal double Tolerance = 0.001;
        internal StructRegistry ModelRegistry;
        internal double LengthToMeters => Units == UNITS.N_mm_C || Units == UNITS.kN_mm_C ? 0.001 : 1;
        internal double ForceToNewtons => Units == UNITS.kN_m_C || Units == UNITS.kN_mm_C ? 1000 : 1;
        public StructureAnalysisModel() { ModelRegistry = new StructRegistry(this); }
        public StructureAnalysisModel(StructureAnalysisModel src)
        {
            Units = src.Units;
            UpdateTag = src.UpdateTag;
            Tolerance = src.Tolerance;
            ApplicationPath = src.ApplicationPath;
            ModelRegistry = new StructRegistry(this, src.ModelRegistry);
        }
        internal void clear(bool b) => ModelRegistry.clear(b);
    }
}
