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
        public int cxb;
        public int cxc;
        public string cxd = "";
        public bool cxg;
        public Color cxh;
        public StructureAnalysisModel cxk;
        public STATUS Status;
        public Guid Guid;
        public int cGUID { get { return cxb; } set { cxb = value; } }
        public int ID => cxb;
        public string Name { get { return cxd; } set { cxd = value; } }
        public StructObj() { }
        public StructObj(int id, string name) { cxb = id; cxd = name ?? ""; }
        public StructObj(StructObj o)
        {
            if (o == null) return;
            cxb = o.cxb; cxc = o.cxc; cxd = o.cxd; cxg = o.cxg; cxh = o.cxh; cxk = o.cxk; Status = o.Status; Guid = o.Guid;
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
            items[o.cxb] = o;
            o.cxk = mModel;
            names = null;
        }
        public int cgu(int lo)
        {
            int id = Math.Max(1, lo);
            while (items.ContainsKey(id)) id++;
            return id;
        }
        public int chh(int lo) => cgu(lo);
        public int generateNewGuid(int lo) => cgu(lo);
        public void cgw(int id, bool flag = false)
        {
            items.Remove(id);
            names = null;
        }
        public override void Clear() { items.Clear(); names = null; }
        public void refreshNameCache()
        {
            names = new Dictionary<string, T>();
            foreach (T o in items.Values)
                if (o.cxd != null && !names.ContainsKey(o.cxd)) names[o.cxd] = o;
        }
        public T getByName(string name)
        {
            if (name == null) return null;
            if (names == null || !names.TryGetValue(name, out T o) || o.cxd != name || this[o.cxb] != o)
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
                o = create(cgu(1), name);
                Add(o);
            }
            return o;
        }
        internal override void CopyFrom(StructMgr src)
        {
            foreach (T o in ((StructMgr<T>)src).items.Values) items[o.cxb] = o is SAP.SAPNode n ? (T)(StructObj)new SAP.SAPNode(n) { cxk = mModel } : o;
        }
        public IEnumerator<T> GetEnumerator() => items.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
