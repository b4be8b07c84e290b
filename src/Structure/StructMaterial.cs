/*
 * A material is only an id and a name on top of StructObj.
 */
namespace ZenviNia.Structure
{
    public class StructMaterial : StructObj
    {
        public StructMaterial(int id, string name) : base(id, name) { }
    }
}
