// Stand-in for SharePoint's persisted-object store: every farm object lives in $SP_FARM_HOME/farm.xml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    /// <summary>Marks a field whose value is kept in farm.xml.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PersistedAttribute : Attribute
    {
    }

    /// <summary>
    /// Only three states in this stub; SharePoint's SPObjectStatus also has values such as
    /// Provisioning, Unprovisioning and Upgrading.
    /// </summary>
    public enum SPObjectStatus { Online, Disabled, Offline }

    /// <summary>A farm object: one element of farm.xml, one instance per process.</summary>
    public class SPPersistedObject
    {
        internal FarmStore store;
        internal Guid parentId;
        private Guid id;

        protected SPPersistedObject()
        {
        }

        protected SPPersistedObject(string name, SPPersistedObject parent) : this(name, parent, Guid.NewGuid())
        {
        }

        protected SPPersistedObject(string name, SPPersistedObject parent, Guid id)
        {
            Name = name ?? string.Empty;
            this.id = id;
            if (parent != null)
            {
                parentId = parent.Id;
                store = parent.store;
            }
        }

        public Guid Id => id;

        public string Name { get; set; } = string.Empty;

        public virtual string DisplayName => Name;

        public long Version { get; private set; }

        public virtual SPObjectStatus Status { get; set; } = SPObjectStatus.Online;

        public SPPersistedObject Parent => store?.Get(parentId);

        public SPFarm Farm => store?.Farm;

        /// <summary>Writes this object (and Version + 1) to farm.xml; a new object is added.</summary>
        public virtual void Update()
        {
            var s = store ?? FarmStore.Current ?? throw new InvalidOperationException("There is no farm (SP_FARM_HOME/farm.xml).");
            if (id == Guid.Empty)
            {
                id = Guid.NewGuid();
            }
            // This stub saves without a concurrency check, so the last Update wins; SharePoint
            // instead throws SPUpdatedConcurrencyException when the stored Version has moved on
            // since this instance was read.
            s.Save(this);
        }

        /// <summary>Removes this object and all its descendants from farm.xml.</summary>
        public virtual void Delete()
        {
            store?.Remove(this);
        }

        public T GetChild<T>() where T : SPPersistedObject
        {
            return store?.Children<T>(this).FirstOrDefault();
        }

        public T GetChild<T>(string name) where T : SPPersistedObject
        {
            return store?.Children<T>(this).FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public override string ToString() => DisplayName;

        internal void SetBase(Guid id, string name, Guid parentId, long version, SPObjectStatus status, FarmStore store)
        {
            this.id = id;
            Name = name;
            this.parentId = parentId;
            Version = version;
            Status = status;
            this.store = store;
        }

        internal void WriteBase(XElement e)
        {
            Version++;
            e.SetAttributeValue("Type", FarmStore.TypeName(GetType()));
            e.SetAttributeValue("Id", id);
            e.SetAttributeValue("Name", Name ?? string.Empty);
            e.SetAttributeValue("Parent", parentId == Guid.Empty ? null : (object)parentId);
            e.SetAttributeValue("Version", Version);
            e.SetAttributeValue("Status", Status == SPObjectStatus.Online ? null : (object)Status);
        }
    }

    /// <summary>Live view of farm objects; snapshots on enumeration.</summary>
    public abstract class SPPersistedObjectCollection<T> : IEnumerable<T> where T : SPPersistedObject
    {
        private readonly Func<IEnumerable<T>> items;

        internal SPPersistedObjectCollection(Func<IEnumerable<T>> items)
        {
            this.items = () => items() ?? Enumerable.Empty<T>();
        }

        public int Count => items().Count();

        public T this[string name] => GetValue<T>(name);

        public U GetValue<U>(string name) where U : T
        {
            return items().OfType<U>().FirstOrDefault(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<T> GetEnumerator() => items().ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>farm.xml of one SP_FARM_HOME: loaded once, written back on each Update/Delete.</summary>
    internal sealed class FarmStore
    {
        private static readonly object gate = new object();
        private static FarmStore current;
        private readonly string file;
        private readonly XDocument doc;
        private readonly List<SPPersistedObject> objects = new List<SPPersistedObject>();
        private readonly Dictionary<Guid, XElement> elements = new Dictionary<Guid, XElement>();

        internal static string Home => Environment.GetEnvironmentVariable("SP_FARM_HOME") ?? string.Empty;

        /// <summary>Resolves a farm-relative path (backslashes allowed) against SP_FARM_HOME.</summary>
        internal static string Resolve(string path)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            return Path.GetFullPath(Path.IsPathRooted(path) ? path : Path.Combine(Home, path));
        }

        internal static FarmStore Current
        {
            get
            {
                lock (gate)
                {
                    if (string.IsNullOrEmpty(Home))
                    {
                        return null;
                    }
                    var f = Path.GetFullPath(Path.Combine(Home, "farm.xml"));
                    if (current == null || current.file != f)
                    {
                        current = File.Exists(f) ? new FarmStore(f) : null;
                    }
                    return current;
                }
            }
        }

        internal SPFarm Farm { get; }

        private FarmStore(string file)
        {
            this.file = file;
            doc = XDocument.Load(file);
            var loaded = new List<KeyValuePair<SPPersistedObject, XElement>>();
            foreach (var e in doc.Root.Elements("Object"))
            {
                var type = FindType((string)e.Attribute("Type"));
                if (type == null || !typeof(SPPersistedObject).IsAssignableFrom(type))
                {
                    continue;
                }
                var o = (SPPersistedObject)Activator.CreateInstance(type, true);
                var status = (string)e.Attribute("Status");
                o.SetBase(Guid.Parse((string)e.Attribute("Id")), (string)e.Attribute("Name") ?? string.Empty,
                    e.Attribute("Parent") == null ? Guid.Empty : Guid.Parse((string)e.Attribute("Parent")),
                    (long?)e.Attribute("Version") ?? 0, status == null ? SPObjectStatus.Online : (SPObjectStatus)Enum.Parse(typeof(SPObjectStatus), status, true), this);
                objects.Add(o);
                elements[o.Id] = e;
                loaded.Add(new KeyValuePair<SPPersistedObject, XElement>(o, e));
            }
            foreach (var p in loaded)
            {
                try
                {
                    ReadFields(p.Key, p.Value);
                }
                catch (Exception ex)
                {
                    throw new InvalidDataException(string.Format("farm.xml: object {0} ({1}): {2}", p.Key.Id, p.Key.GetType().FullName, ex.Message), ex);
                }
            }
            Farm = objects.OfType<SPFarm>().FirstOrDefault();
        }

        internal SPPersistedObject Get(Guid id)
        {
            lock (gate)
            {
                return objects.FirstOrDefault(o => o.Id == id);
            }
        }

        internal List<T> All<T>()
        {
            lock (gate)
            {
                return objects.OfType<T>().ToList();
            }
        }

        internal List<T> Children<T>(SPPersistedObject parent)
        {
            lock (gate)
            {
                return objects.Where(o => o.parentId == parent.Id).OfType<T>().ToList();
            }
        }

        internal void Save(SPPersistedObject o)
        {
            lock (gate)
            {
                o.store = this;
                if (!elements.TryGetValue(o.Id, out var e))
                {
                    if (objects.Any(x => x.parentId == o.parentId && x.GetType() == o.GetType() && string.Equals(x.Name, o.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        // SharePoint throws SPDuplicateObjectException for a duplicate name under
                        // the same parent; this stub throws InvalidOperationException instead.
                        throw new InvalidOperationException(string.Format("An object of the type {0} named \"{1}\" already exists under the parent.", o.GetType().FullName, o.Name));
                    }
                    e = new XElement("Object");
                    var end = o.GetType().Assembly == typeof(FarmStore).Assembly ? null
                        : doc.Root.Nodes().OfType<XComment>().FirstOrDefault(c => c.Value.Contains("add-on: end"));
                    if (end != null)
                    {
                        end.AddBeforeSelf(e);
                    }
                    else
                    {
                        doc.Root.Add(e);
                    }
                    elements[o.Id] = e;
                    objects.Add(o);
                }
                e.RemoveAll();
                o.WriteBase(e);
                WriteFields(o, e);
                doc.Save(file);
            }
        }

        internal void Remove(SPPersistedObject o)
        {
            lock (gate)
            {
                var gone = new List<SPPersistedObject> { o };
                for (var i = 0; i < gone.Count; i++)
                {
                    gone.AddRange(objects.Where(x => x.parentId == gone[i].Id && !gone.Contains(x)));
                }
                foreach (var x in gone)
                {
                    objects.Remove(x);
                    if (elements.TryGetValue(x.Id, out var e))
                    {
                        e.Remove();
                        elements.Remove(x.Id);
                    }
                }
                doc.Save(file);
            }
        }

        // ---- type names ----

        internal static string TypeName(Type t) => t.FullName + ", " + t.Assembly.GetName().Name;

        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            var comma = name.IndexOf(',', name.LastIndexOf(']') + 1);
            var typeName = comma < 0 ? name : name.Substring(0, comma).Trim();
            var asmName = comma < 0 ? null : name.Substring(comma + 1).Trim();
            var simple = asmName == null ? null : new AssemblyName(asmName).Name;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (simple == null || a.GetName().Name == simple)
                {
                    var t = a.GetType(typeName);
                    if (t != null)
                    {
                        return t;
                    }
                }
            }
            // Load the assembly under the same identity as the program's own reference to it.
            var reference = Assembly.GetEntryAssembly()?.GetReferencedAssemblies().FirstOrDefault(r => r.Name == simple);
            try
            {
                return reference != null ? Assembly.Load(reference).GetType(typeName) : Type.GetType(name, false);
            }
            catch (IOException)
            {
                return null;
            }
        }

        // ---- values of [Persisted] fields ----

        private static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(PersistedAttribute), false))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static void WriteFields(object o, XElement e)
        {
            foreach (var f in Fields(o.GetType()))
            {
                e.Add(Write(f.Name, f.FieldType, f.GetValue(o)));
            }
        }

        private void ReadFields(object o, XElement e)
        {
            foreach (var f in Fields(o.GetType()))
            {
                var c = e.Element(f.Name);
                if (c != null)
                {
                    f.SetValue(o, Read(c, f.FieldType));
                }
            }
        }

        private static bool IsScalar(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Guid) || t == typeof(DateTime);
        }

        private static Type ItemType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetElementType();
            }
            if (!typeof(IList).IsAssignableFrom(t))
            {
                return null;
            }
            var list = t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
            return list?.GetGenericArguments()[0];
        }

        private static XElement Write(string name, Type declared, object v)
        {
            var e = new XElement(name);
            if (v == null)
            {
                e.SetAttributeValue("Null", "true");
                return e;
            }
            var t = v.GetType();
            if (v is SPPersistedObject p)
            {
                e.Value = p.Id.ToString();
            }
            else if (IsScalar(t))
            {
                e.Value = v is bool b ? (b ? "true" : "false")
                    : v is DateTime d ? d.ToString("o", CultureInfo.InvariantCulture)
                    : v is IFormattable fm ? fm.ToString(null, CultureInfo.InvariantCulture) : v.ToString();
            }
            else
            {
                if (t != declared)
                {
                    e.SetAttributeValue("Type", TypeName(t));
                }
                var item = ItemType(t);
                if (item != null)
                {
                    foreach (var x in (IEnumerable)v)
                    {
                        e.Add(Write("Item", item, x));
                    }
                }
                else
                {
                    WriteFields(v, e);
                }
            }
            return e;
        }

        private object Read(XElement e, Type declared)
        {
            if ((string)e.Attribute("Null") == "true")
            {
                return null;
            }
            if (typeof(SPPersistedObject).IsAssignableFrom(declared))
            {
                return e.Value.Trim().Length == 0 ? null : objects.FirstOrDefault(o => o.Id == Guid.Parse(e.Value.Trim()));
            }
            var t = declared;
            if (IsScalar(t))
            {
                var s = e.Value;
                return t == typeof(string) ? s
                    : t.IsEnum ? Enum.Parse(t, s, true)
                    : t == typeof(Guid) ? Guid.Parse(s)
                    : t == typeof(DateTime) ? DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                    : Convert.ChangeType(s.Trim(), t, CultureInfo.InvariantCulture);
            }
            if (e.Attribute("Type") != null)
            {
                t = FindType((string)e.Attribute("Type")) ?? throw new TypeLoadException("Unknown type " + (string)e.Attribute("Type"));
            }
            var item = ItemType(t);
            if (t.IsArray)
            {
                var items = e.Elements("Item").Select(x => Read(x, item)).ToList();
                var a = Array.CreateInstance(item, items.Count);
                for (var i = 0; i < items.Count; i++)
                {
                    a.SetValue(items[i], i);
                }
                return a;
            }
            var o = Activator.CreateInstance(t, true);
            if (item != null)
            {
                foreach (var x in e.Elements("Item"))
                {
                    ((IList)o).Add(Read(x, item));
                }
            }
            else
            {
                ReadFields(o, e);
            }
            return o;
        }
    }
}
