/*
 * Numbers the kinds of structure list, from nodes up to regions.
 */
namespace ZenviNia.Structure.StructLists
{
    public enum StructListType : int
    {
        NODE = 0,
        ELEMENT = 1,
        MEMBER = 2,
        CASE = 3,
        LINE = 4,
        AREA = 5,
        REGION = 6,
    }
}
