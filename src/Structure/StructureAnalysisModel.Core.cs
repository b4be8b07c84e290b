namespace ZenviNia.Structure
{
    public partial class StructureAnalysisModel
    {
        public enum UNITS { N_m_C, kN_m_C, N_mm_C, kN_mm_C }
        internal ulong cqg;
        internal bool bxu;
        internal bool bxp;
        internal UNITS bxm;
        internal double cqe = 0.001;
        internal StructRegistry ModelRegistry;
        internal double LengthToMeters => bxm == UNITS.N_mm_C || bxm == UNITS.kN_mm_C ? 0.001 : 1;
        internal double ForceToNewtons => bxm == UNITS.kN_m_C || bxm == UNITS.kN_mm_C ? 1000 : 1;
        public StructureAnalysisModel() { ModelRegistry = new StructRegistry(this); }
        public StructureAnalysisModel(StructureAnalysisModel src)
        {
            bxm = src.bxm;
            bxp = src.bxp;
            cqe = src.cqe;
            bxr = src.bxr;
            ModelRegistry = new StructRegistry(this, src.ModelRegistry);
        }
        internal void cal(bool b) => ModelRegistry.ctl(b);
    }
}
