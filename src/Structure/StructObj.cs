/*
 * Base object for every model item, with an integer id, name, colour and owning model, plus a
 * manager that stores one type of object by id. The manager keeps items sorted by id and caches a
 * name lookup that any add, remove or clear drops. New objects get the lowest free id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ZenviNia.Structure
{
    public class StructObj
    {
        public enum STATUS { ACTIVE, EXTERNAL }
        public int cGUID;
        public int GroupID;
        public string Name { get; set; } = "";
        public bool Dummy;
        public Color Colour;
        public StructureAnalysisModel Model;
        public STATUS Status;
        public Guid Guid;
        public int ID => cGUID;
        public StructObj() { }
        public StructObj(int id, string name) { cGUID = id; Name = name ?? ""; }
        public StructObj(StructObj o)
        {
            // A null source leaves the defaults; otherwise every field is copied, the model
            // reference included.
            if (o == null) return;
            cGUID = o.cGUID; GroupID = o.GroupID; Name = o.Name; Dummy = o.Dummy; Colour = o.Colour; Model = o.Model; Status = o.Status; Guid = o.Guid;
        }
    }

    /// <summary>
    /// Keeps one kind of model object by integer id.
    /// </summary>
    public abstract class StructMgr
    {
        public abstract void Clear();
        internal abstract void CopyFrom(StructMgr src);
    }

    public class StructMgr<T> : StructMgr, IEnumerable<T> where T : StructObj
    {
        /// <summary>
        /// Sorted so enumeration runs in ascending id order and Last is the highest id.
        /// </summary>
        readonly SortedDictionary<int, T> items = new SortedDictionary<int, T>();
        readonly Func<int, string, T> create;
        Dictionary<string, T> names;
        internal StructureAnalysisModel mModel;
        public StructMgr(StructureAnalysisModel model, Func<int, string, T> factory = null) { mModel = model; create = factory; }
        public T this[int id] => items.TryGetValue(id, out T o) ? o : null;
        public int Count => items.Count;
        public int Last => items.Count == 0 ? 0 : items.Keys.Last();
        public void Add(T o)
        {
            // An existing item with the same id is replaced, and the added item takes this
            // manager's model.
            items[o.cGUID] = o;
            o.Model = mModel;
            names = null;
        }
        public int generateNewGuid(int lo)
        {
            // Returns the lowest free id at or above lo, and never below 1: with ids 1, 2 and 4 in
            // use, generateNewGuid(1) returns 3.
            int id = Math.Max(1, lo);
            while (items.ContainsKey(id)) id++;
            return id;
        }
        public void Remove(int id, bool flag = false)
        {
            items.Remove(id);
            names = null;
        }
        public override void Clear() { items.Clear(); names = null; }
        public void refreshNameCache()
        {
            names = new Dictionary<string, T>();
            foreach (T o in items.Values)
                if (o.Name != null && !names.ContainsKey(o.Name)) names[o.Name] = o;
        }
        public T getByName(string name)
        {
            if (name == null) return null;
            // A cached entry is trusted only if the object still has that name and is still stored
            // under its id; otherwise, or when the name is missing, the cache is rebuilt.
            if (names == null || !names.TryGetValue(name, out T o) || o.Name != name || this[o.cGUID] != o)
            {
                refreshNameCache();
                names.TryGetValue(name, out o);
            }
            return o;
        }
        public T establishByName(string name)
        {
            T o = getByName(name);
            if (o == null && create != null)
            {
                // Runs only when a factory was given: the new object gets the lowest free id from
                // 1 and is added under that name.
                o = create(generateNewGuid(1), name);
                Add(o);
            }
            return o;
        }
        internal override void CopyFrom(StructMgr src)
        {
            // SAPNode items are copied into new nodes bound to this model; every other item is
            // shared with the source by reference, with its Model unchanged.
            foreach (T o in ((StructMgr<T>)src).items.Values) items[o.cGUID] = o is SAP.SAPNode n ? (T)(StructObj)new SAP.SAPNode(n) { Model = mModel } : o;
        }
        public IEnumerator<T> GetEnumerator() => items.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
