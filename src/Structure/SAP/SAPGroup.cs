using System.Collections.Generic;
using ZenviNia.Structure.StructLists;

namespace ZenviNia.Structure.SAP
{
    public class SAPGroup : StructList
    {
        /// <summary>
        /// Keeps the caller's list itself, not a copy, and every group is typed MEMBER.
        /// </summary>
        internal SAPGroup(int id, string name, List<StructObj> children) : base(id, name, StructListType.MEMBER, "") { faa = children; }
        internal List<StructObj> faa = new List<StructObj>();
        public List<StructObj> getObjects() { return faa; }
    }
}
