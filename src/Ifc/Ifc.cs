/*
 * Builds a minimal IFC4 structural analysis model as STEP entities and reads one back into a
 * StructRegistry. Every IfcBase adds itself to its DatabaseIfc's Items when constructed and takes
 * its 1-based position there as its #index, so the file lists entities in creation order while
 * references may point either way. Attributes are fetched only when WriteFile runs, so fields set
 * and lists filled after construction still reach the file. Point connections and members create
 * their vertex, edge, face, shape and relationship entities in their constructors.
 * IfcProject.extractStructureAnalysis turns those same objects into nodes, frames, areas, sections
 * and materials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.SAP;

namespace ZenviNia.Ifc
{
    public enum ModelView { Ifc4DesignTransfer, Ifc4ReferenceView }

    /// <summary>
    /// The in-memory IFC model: every entity in creation order, written as ISO 10303-21.
    /// </summary>
    public class DatabaseIfc
    {
        /// <summary>
        /// Position i holds the entity whose Index is i + 1, and WriteFile emits them in this
        /// order.
        /// </summary>
        internal readonly List<IfcBase> Items = new List<IfcBase>();
        internal readonly ModelView View;
        /// <summary>
        /// Created once by the constructor and referenced by every shape, every placement and the
        /// project, so each appears in the file a single time.
        /// </summary>
        internal IfcBase Ctx, Placement, Units;
        /// <summary>
        /// Name-keyed caches: a repeated material or profile name returns the first entity instead
        /// of writing a second.
        /// </summary>
        readonly Dictionary<string, IfcBase> mats = new Dictionary<string, IfcBase>(), profs = new Dictionary<string, IfcBase>();
        readonly Dictionary<string, List<IfcRoot>> assoc = new Dictionary<string, List<IfcRoot>>();
        public IfcContext Context { get; internal set; }
        public IfcProject Project => Context as IfcProject;

        public DatabaseIfc(ModelView view)
        {
            View = view;
            IfcBase axis = new IfcBase(this, "IFCAXIS2PLACEMENT3D", Pt(Point3d.Origin), null, null);
            // Attributes: no identifier, type Model, 3 dimensions, precision 1e-5, the origin axis
            // as world system, and no true north.
            Ctx = new IfcBase(this, "IFCGEOMETRICREPRESENTATIONCONTEXT", null, "Model", 3, 1e-5, axis, null);
            Placement = new IfcBase(this, "IFCLOCALPLACEMENT", null, axis);
            // Metre lengths and newton forces; the * writes the derived Dimensions attribute, and
            // the null prefix gives plain units.
            Units = new IfcBase(this, "IFCUNITASSIGNMENT", new object[] { new object[] {
                new IfcBase(this, "IFCSIUNIT", new Raw("*"), new Raw(".LENGTHUNIT."), null, new Raw(".METRE.")),
                new IfcBase(this, "IFCSIUNIT", new Raw("*"), new Raw(".FORCEUNIT."), null, new Raw(".NEWTON.")) } });
        }

        /// <summary>
        /// The coordinates sit in an inner array so the params call takes them as one list
        /// attribute, written as (x,y,z), rather than as three attributes.
        /// </summary>
        internal IfcBase Pt(Point3d p) => new IfcBase(this, "IFCCARTESIANPOINT", new object[] { new object[] { p.X, p.Y, p.Z } });

        /// <summary>
        /// Wraps one topology item, a vertex, edge or face, in a representation of the shared
        /// context with identifier Reference and the given type.
        /// </summary>
        internal IfcBase Shape(string type, IfcBase item) => new IfcBase(this, "IFCPRODUCTDEFINITIONSHAPE", null, null,
            new object[] { new IfcBase(this, "IFCTOPOLOGYREPRESENTATION", Ctx, "Reference", type, new object[] { item }) });

        internal IfcBase Material(string name)
        {
            // A null name gives no material entity at all.
            if (name == null) return null;
            if (!mats.TryGetValue(name, out IfcBase m)) mats[name] = m = new IfcBase(this, "IFCMATERIAL", name, null, null);
            return m;
        }

        // IFC profiles by shape: the entity, then for each attribute after Position the profile's dimension it holds
        // (r: half the first), $ for one left unset
        static readonly string[] profiles = { "", "ISHAPE 1032$$$", "USHAPE 0132$$$", "LSHAPE 012$$$", "TSHAPE 0132$$$$$", "RECTANGLE 10", "RECTANGLEHOLLOW 102$$", "CIRCLEHOLLOW r1", "CIRCLE r" };

        // One profile per name, its dimensions times s
        internal IfcBase Profile(string name, StructBaseProperties p, double s)
        {
            // A cached name returns its first profile even when p or s differ. Example: entry
            // ISHAPE 1032$$$ with Dims {0.3, 0.15, 0.01, 0.007} and s = 1000 writes 150, 300, 7,
            // 10 after Position, then three $. A null p uses Shape.NONE's entry, and an entry
            // without a space gives a bare IFCPROFILEDEF with only the type and name.
            if (profs.TryGetValue(name, out IfcBase e)) return e;
            string[] k = profiles[(int)(p?.Type ?? StructBaseProperties.Shape.NONE)].Split(' ');
            return profs[name] = k.Length < 2 ? new IfcBase(this, "IFCPROFILEDEF", new Raw(".AREA."), name) : new IfcBase(this, "IFC" + k[0] + "PROFILEDEF",
                new object[] { new Raw(".AREA."), name, null }.Concat(k[1].Select(c => c == '$' ? null : (object)((c == 'r' ? p.Dims[0] / 2 : p.Dims[c - '0']) * s))).ToArray());
        }

        internal static StructBaseProperties Profile(IfcBase e, double s)
        {
            // Reverses Profile: the table index whose entity name matches e.Type becomes the Shape
            // value, and an unknown profile type gives null.
            int t = Array.FindIndex(profiles, k => k != "" && e.Type == "IFC" + k.Split(' ')[0] + "PROFILEDEF");
            if (t < 0) return null;
            string k = profiles[t].Split(' ')[1];
            object[] a = e.Attributes();
            double[] d = new double[k.Count(c => c != '$')];
            for (int i = 0; i < k.Length; i++)
                if (k[i] != '$') d[k[i] == 'r' ? 0 : k[i] - '0'] = (double)a[i + 3] * (k[i] == 'r' ? 2 : 1) * s;
            return StructBaseProperties.Of((StructBaseProperties.Shape)t, d);
        }

        // One material association per key; make builds the material definition the first time.
        internal void Associate(string key, Func<IfcBase> make, IfcRoot item)
        {
            // The association entity is created once per key and holds l itself, so items added by
            // later calls still appear in its list when the file is written. make runs only on
            // that first call.
            if (!assoc.TryGetValue(key, out List<IfcRoot> l))
            {
                assoc[key] = l = new List<IfcRoot>();
                new IfcBase(this, "IFCRELASSOCIATESMATERIAL", IfcRoot.NewGid(), null, null, null, l, make());
            }
            l.Add(item);
        }

        public bool WriteFile(string path)
        {
            // Any view other than Ifc4ReferenceView is written as design transfer.
            string view = View == ModelView.Ifc4ReferenceView ? "ReferenceView_V1.2" : "DesignTransferView_V1.0";
            StringBuilder sb = new StringBuilder();
            sb.Append("ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION(('ViewDefinition [" + view + "]'),'2;1');\n");
            // Writes the file name without its folder and the local time in sortable form; author
            // and organisation are left empty.
            sb.Append("FILE_NAME(" + Fmt(Path.GetFileName(path)) + "," + Fmt(DateTime.Now.ToString("s")) + ",(''),(''),'ZenviNia','ZenviNia','');\n");
            sb.Append("FILE_SCHEMA(('IFC4'));\nENDSEC;\nDATA;\n");
            foreach (IfcBase e in Items)
                sb.Append("#" + e.Index + "=" + e.Type + "(" + string.Join(",", e.Attributes().Select(Fmt)) + ");\n");
            sb.Append("ENDSEC;\nEND-ISO-10303-21;\n");
            return ggBasic.writeFile(path, sb.ToString());
        }

        /// <summary>
        /// The string case must come before IEnumerable because a string is itself enumerable.
        /// Doubles always carry a point, so 3 becomes 3.0. Strings double their quotes and
        /// backslashes, and characters outside 32–126 are written as \X2\ plus four hex digits,
        /// such as é as \X2\00E9\X0\.
        /// </summary>
        static string Fmt(object o)
        {
            switch (o)
            {
                case null: return "$";
                case IfcBase e: return "#" + e.Index;
                case Raw r: return r.Text;
                case bool b: return b ? ".T." : ".F.";
                case int i: return i.ToString(CultureInfo.InvariantCulture);
                case double d: return d.ToString("0.0###########", CultureInfo.InvariantCulture);
                case string s:
                    StringBuilder sb = new StringBuilder("'");
                    foreach (char c in s)
                        sb.Append(c == '\'' ? "''" : c == '\\' ? "\\\\" : c < 32 || c > 126 ? "\\X2\\" + ((int)c).ToString("X4") + "\\X0\\" : c.ToString());
                    return sb.Append("'").ToString();
                case IEnumerable l: return "(" + string.Join(",", l.Cast<object>().Select(Fmt)) + ")";
            }
            return o.ToString();
        }
    }

    /// <summary>
    /// Text written exactly as given, for enumeration values such as .AREA., the derived * and
    /// typed values like IFCBOOLEAN(.T.).
    /// </summary>
    internal class Raw
    {
        internal string Text;
        internal Raw(string t) { Text = t; }
    }

    /// <summary>
    /// One STEP instance: its type and attributes.
    /// </summary>
    public class IfcBase
    {
        internal DatabaseIfc db;
        internal int Index;
        internal string Type;
        readonly object[] args;
        /// <summary>
        /// Index is set after the Add, so the first entity is #1; args is kept as passed, not
        /// copied.
        /// </summary>
        internal IfcBase(DatabaseIfc d, string type, params object[] a)
        {
            db = d;
            Type = type;
            args = a;
            d.Items.Add(this);
            Index = d.Items.Count;
        }
        internal virtual object[] Attributes() => args;
    }

    public class IfcRoot : IfcBase
    {
        /// <summary>
        /// The 64 symbols of the IFC compressed GUID, each standing for 6 bits.
        /// </summary>
        const string C = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
        public string GlobalId = NewGid();
        public string Name;
        /// <summary>
        /// An empty name is kept as null so it is written as $.
        /// </summary>
        internal IfcRoot(DatabaseIfc d, string type, string name) : base(d, type) { Name = string.IsNullOrEmpty(name) ? null : name; }

        // GlobalId, OwnerHistory, Name, Description, then the entity's own attributes
        internal object[] R(params object[] rest) => new object[] { GlobalId, null, Name, null }.Concat(rest).ToArray();

        // 128 bits as 22 characters of 6 bits, the first holding the top 2 bits
        internal static string NewGid()
        {
            // Bit positions start 4 below zero, so the first character gets four zero bits; the 22
            // characters span 132 bits, the last 128 being the GUID. Example: a GUID whose hex
            // starts with f gives 3 as the first character.
            string h = Guid.NewGuid().ToString("N");
            char[] s = new char[22];
            for (int i = 0; i < 22; i++)
            {
                int v = 0;
                for (int k = 0; k < 6; k++)
                {
                    int p = i * 6 + k - 4;
                    v = v << 1 | (p < 0 ? 0 : Convert.ToInt32(h.Substring(p / 4, 1), 16) >> (3 - p % 4) & 1);
                }
                s[i] = C[v];
            }
            return new string(s);
        }
    }

    public class IfcContext : IfcRoot
    {
        public string LongName;
        internal readonly List<IfcStructuralAnalysisModel> Models = new List<IfcStructuralAnalysisModel>();
        /// <summary>
        /// Creating a context makes it the database's Context, so the last one built is what
        /// Project returns.
        /// </summary>
        internal IfcContext(DatabaseIfc d, string type, string name) : base(d, type, name) { d.Context = this; }
        public IfcContext RootElement() => this;
        /// <summary>
        /// Returns the first model registered with this context, or null when there is none.
        /// </summary>
        public IfcStructuralAnalysisModel FindStructAnalysisModel(bool strict) => Models.FirstOrDefault();
    }

    public class IfcProject : IfcContext
    {
        public IfcProject(DatabaseIfc d, string name) : base(d, "IFCPROJECT", name) { }
        /// <summary>
        /// ObjectType and Phase are unset; the shared context is the only representation context,
        /// and the shared units are used.
        /// </summary>
        internal override object[] Attributes() => R(null, LongName, null, new object[] { db.Ctx }, db.Units);

        internal void extractStructureAnalysis(StructureAnalysisModel model, IfcStructuralAnalysisModel.ConvertFromIfcOptions options)
        {
            StructRegistry r = model.ModelRegistry;
            // The file's lengths are taken as metres, so this divides by LengthToMeters: with
            // 0.001, a point at x = 3 becomes 3000.
            double s = 1 / model.LengthToMeters;
            foreach (IfcStructuralAnalysisModel m in Models)
            {
                Dictionary<IfcStructuralPointConnection, SAPNode> nodes = new Dictionary<IfcStructuralPointConnection, SAPNode>();
                foreach (IfcStructuralPointConnection c in m.Items.OfType<IfcStructuralPointConnection>())
                {
                    int lo = 1;
                    // Points within MergeTolerance reuse one registry node, and a merged node
                    // keeps its first name. Restraints are cloned so the node does not share the
                    // IFC object's array.
                    SAPNode n = r.establishNode(c.Point * s, ref lo, r.MergeTolerance, out bool isNew);
                    // Each connection counts one use, and each member end and surface corner adds
                    // another below.
                    n.UseCount++;
                    if (isNew && c.Name != null) n.Name = c.Name;
                    if (c.Fixity != null) n.Restraints = (bool[])c.Fixity.Clone();
                    nodes[c] = n;
                }
                foreach (IfcStructuralCurveMember cm in m.Items.OfType<IfcStructuralCurveMember>())
                {
                    SAPNode a = nodes[cm.Ends[0]], b = nodes[cm.Ends[1]];
                    // A member whose two ends merged into one node is dropped.
                    if (a == b) continue;
                    a.UseCount++;
                    b.UseCount++;
                    r.addFrame(new SAPFrame(r.FrameManager.generateNewGuid(1), section(r, cm.Profile, cm.Material, s), a.cGUID, b.cGUID) { Name = cm.Name ?? "" });
                }
                foreach (IfcStructuralSurfaceMember sm in m.Items.OfType<IfcStructuralSurfaceMember>())
                {
                    // Repeated corners, including ones merged by tolerance, are counted once; a
                    // surface with fewer than three distinct nodes is skipped.
                    int[] ids = sm.Corners.Select(c => nodes[c].cGUID).Distinct().ToArray();
                    if (ids.Length < 3) continue;
                    foreach (int id in ids) r.NodeManager[id].UseCount++;
                    // 0 is passed when the surface has no property name.
                    int prop = sm.Prop == null ? 0 : r.Prop2DManager.establishByName(sm.Prop).cGUID;
                    r.addArea(new SAPArea(r.PlateManager.generateNewGuid(1), prop, ids) { Name = sm.Name ?? "" });
                }
            }
        }

        static int section(StructRegistry r, IfcBase profile, string material, double s)
        {
            // No profile gives section id 0.
            if (profile == null) return 0;
            string name = (string)profile.Attributes()[1];
            // An existing section with the profile's name is reused whatever the material.
            SAPSect sec = r.SectionManager.getByName(name);
            if (sec == null)
            {
                StructMaterial mat = material == null ? null : r.MaterialManager.getByName(material);
                if (mat == null && material != null)
                    r.MaterialManager.Add(mat = new StructMaterial(r.MaterialManager.generateNewGuid(1), material));
                // A new section gets the material, found by name or added, and the profile's
                // dimensions read back at scale s. ByDimensions is true only when the profile type
                // was recognised.
                r.SectionManager.Add(sec = new SAPSect(r.SectionManager.generateNewGuid(1), name, mat) { Profile = DatabaseIfc.Profile(profile, s) });
                sec.ByDimensions = sec.Profile != null;
            }
            return sec.cGUID;
        }
    }

    public class IfcStructuralAnalysisModel : IfcRoot
    {
        public class ConvertFromIfcOptions { }
        internal readonly List<IfcRoot> Items = new List<IfcRoot>();
        public IfcStructuralAnalysisModel(IfcContext ctx, string name) : base(ctx.db, "IFCSTRUCTURALANALYSISMODEL", name)
        {
            ctx.Models.Add(this);
            // Declares the model in the context. The group relation holds Items by reference, so
            // connections and members added later are written as its members.
            new IfcBase(db, "IFCRELDECLARES", NewGid(), null, null, null, ctx, new object[] { this });
            new IfcBase(db, "IFCRELASSIGNSTOGROUP", NewGid(), null, null, null, Items, null, this);
        }
        /// <summary>
        /// Predefined type LOADING_3D on the shared placement.
        /// </summary>
        internal override object[] Attributes() => R(null, new Raw(".LOADING_3D."), null, null, null, db.Placement);
    }

    internal class IfcStructuralPointConnection : IfcRoot
    {
        internal Point3d Point;
        internal bool[] Fixity;
        internal IfcBase Vertex, Shape, Condition;
        internal IfcStructuralPointConnection(IfcStructuralAnalysisModel m, string name, Point3d p, bool[] fixity) : base(m.db, "IFCSTRUCTURALPOINTCONNECTION", name)
        {
            m.Items.Add(this);
            Point = p;
            Fixity = fixity;
            Vertex = new IfcBase(db, "IFCVERTEXPOINT", db.Pt(p));
            Shape = db.Shape("Vertex", Vertex);
            if (fixity != null)
                Condition = new IfcBase(db, "IFCBOUNDARYNODECONDITION", fixity.Take(6).Select(f => (object)new Raw("IFCBOOLEAN(" + (f ? ".T." : ".F.") + ")")).Prepend(null).ToArray());
        }
        internal override object[] Attributes() => R(null, db.Placement, Shape, Condition, null);
    }

    internal abstract class IfcStructuralMember : IfcRoot
    {
        internal IfcBase Shape;
        internal IfcStructuralMember(IfcStructuralAnalysisModel m, string type, string name, IEnumerable<IfcStructuralPointConnection> conns) : base(m.db, type, name)
        {
            m.Items.Add(this);
            // One connection relation per distinct point connection, so a corner listed twice is
            // related once.
            foreach (IfcStructuralPointConnection c in conns.Distinct())
                new IfcBase(db, "IFCRELCONNECTSSTRUCTURALMEMBER", NewGid(), null, null, null, this, c, null, null, null, null);
        }
        /// <summary>
        /// Uses each connection's own vertex, so members meeting at a connection share one vertex
        /// entity.
        /// </summary>
        internal IfcBase Edge(IfcStructuralPointConnection a, IfcStructuralPointConnection b) => new IfcBase(db, "IFCEDGE", a.Vertex, b.Vertex);
    }

    internal class IfcStructuralCurveMember : IfcStructuralMember
    {
        internal IfcStructuralPointConnection[] Ends;
        internal IfcBase Profile;
        internal string Material;
        internal Raw Kind;
        IfcBase axis;
        internal IfcStructuralCurveMember(IfcStructuralAnalysisModel m, string name, IfcStructuralPointConnection a, IfcStructuralPointConnection b, bool cable)
            : base(m, "IFCSTRUCTURALCURVEMEMBER", name, new[] { a, b })
        {
            Ends = new[] { a, b };
            Kind = new Raw(cable ? ".CABLE." : ".RIGID_JOINED_MEMBER.");
            Shape = db.Shape("Edge", Edge(a, b));
            Vector3d d = b.Point - a.Point;
            d.Unitize();
            // The reference axis is X for members within about 8 degrees of vertical (|d.Z| >
            // 0.99) and Z otherwise, which keeps it away from the member's own direction. A column
            // from (0,0,0) to (0,0,3) gets (1,0,0).
            axis = new IfcBase(db, "IFCDIRECTION", new object[] { Math.Abs(d.Z) > 0.99 ? new object[] { 1.0, 0.0, 0.0 } : new object[] { 0.0, 0.0, 1.0 } });
        }
        internal override object[] Attributes() => R(null, db.Placement, Shape, Kind, axis);
    }

    internal class IfcStructuralSurfaceMember : IfcStructuralMember
    {
        internal IfcStructuralPointConnection[] Corners;
        internal string Prop;
        internal IfcStructuralSurfaceMember(IfcStructuralAnalysisModel m, string name, IfcStructuralPointConnection[] corners)
            : base(m, "IFCSTRUCTURALSURFACEMEMBER", name, corners)
        {
            Corners = corners;
            // Each corner links to the next and the last back to the first: four corners give
            // edges 0-1, 1-2, 2-3 and 3-0, each forward with derived start and end.
            object[] edges = corners.Select((c, i) => (object)new IfcBase(db, "IFCORIENTEDEDGE", new Raw("*"), new Raw("*"),
                Edge(c, corners[(i + 1) % corners.Length]), true)).ToArray();
            IfcBase loop = new IfcBase(db, "IFCEDGELOOP", new object[] { edges });
            IfcBase bound = new IfcBase(db, "IFCFACEOUTERBOUND", loop, true);
            Shape = db.Shape("Face", new IfcBase(db, "IFCFACE", new object[] { new object[] { bound } }));
        }
        /// <summary>
        /// Predefined type SHELL with thickness unset.
        /// </summary>
        internal override object[] Attributes() => R(null, db.Placement, Shape, new Raw(".SHELL."), null);
    }

    public static class UtilityIFC
    {
        public static string SeekSavePath()
        {
            System.Windows.Forms.SaveFileDialog d = new System.Windows.Forms.SaveFileDialog { Filter = "IFC (*.ifc)|*.ifc" };
            // Returns null when the dialog is cancelled or closed.
            return d.ShowDialog() == System.Windows.Forms.DialogResult.OK ? d.FileName : null;
        }
    }
}
