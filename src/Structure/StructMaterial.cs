namespace ZenviNia.Structure
{
    public class StructMaterial : StructObj
    {
        public StructMaterial() { }
        public StructMaterial(int id, string name) : base(id, name) { }
    }
}
