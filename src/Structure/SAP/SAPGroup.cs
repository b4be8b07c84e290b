/*
 * Groups a list of structural objects as a member-type structure list and hands that list back to
 * callers as is.
 */
using System.Collections.Generic;
using ZenviNia.Structure.StructLists;

namespace ZenviNia.Structure.SAP
{
    public class SAPGroup : StructList
    {
        /// <summary>
        /// The passed list replaces the initializer's empty list by reference, so later changes by
        /// the caller show through getObjects.
        /// </summary>
        internal SAPGroup(int id, string name, List<StructObj> children) : base(id, name, StructListType.MEMBER, "") { Children = children; }
        internal List<StructObj> Children = new List<StructObj>();
        public List<StructObj> getObjects() { return Children; }
    }
}
