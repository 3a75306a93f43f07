// Stand-in for the persistence layer of the COM business-object server (PRESISTENTCOMLib): the
// objects are kept in memory, loaded from the data file by DBmanipulator.SetDbPath. A factory is
// an IPersistentSet over the stored objects of its class; StrSeek evaluates the WHERE clauses
// that the programs write.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace PRESISTENTCOMLib
{
    /// <summary>
    /// A stored business object: Update() stores a new object and gives it the next IntOID.
    /// </summary>
    public class PersistObj : ISharePersistObj
    {
        public string Name { get; set; }

        public int IntOID { get; set; }

        public int Update()
        {
            Store.Add(this);
            return 0;
        }

        public void Refresh()
        {
        }

        /// <summary>
        /// Links an object that the data file nests inside this one.
        /// </summary>
        protected internal virtual void Attach(PersistObj child)
        {
        }
    }

    /// <summary>
    /// The 1-based collection of the server; Item past the end answers null.
    /// </summary>
    public class ObjectSet : IPsetItemCol
    {
        protected readonly List<object> Items;

        public ObjectSet()
        {
            Items = new List<object>();
        }

        internal ObjectSet(IEnumerable<object> items)
        {
            Items = items.ToList();
        }

        public int Count
        {
            get { return Items.Count; }
        }

        int IPsetItemCol.Count()
        {
            return Items.Count;
        }

        public ISharePersistObj Item(int index)
        {
            return GetAt((short)index) as ISharePersistObj;
        }

        public object GetAt(short index)
        {
            return index >= 1 && index <= Items.Count ? Items[index - 1] : null;
        }

        public void Add(object item)
        {
            Items.Add(item);
        }

        internal void Remove(object item)
        {
            Items.Remove(item);
        }

        public ObjectSet GetGenericCollection()
        {
            return this;
        }

        internal IEnumerable<T> All<T>()
        {
            return Items.OfType<T>();
        }
    }

    public class ObjectSet<T> : ObjectSet where T : class
    {
        public new T GetAt(short index)
        {
            return base.GetAt(index) as T;
        }
    }

    /// <summary>
    /// The factory of class T: an IPersistentSet over the stored objects that are T.
    /// </summary>
    public class PersistentSet<T> : IPersistentSet where T : PersistObj
    {
        public IPsetItemCol GetPsetItemCol()
        {
            return new ObjectSet(Store.All<T>());
        }

        public IPsetItemCol StrSeek(string pQuery)
        {
            return Seek(Store.All<T>(), pQuery);
        }

        internal static ObjectSet Seek(IEnumerable<PersistObj> objects, string pQuery)
        {
            var query = new Query(pQuery);
            return new ObjectSet(objects.Where(query.Matches).ToList());
        }
    }

    /// <summary>
    /// The objects of the open database, in memory.
    /// </summary>
    internal static class Store
    {
        private static readonly List<PersistObj> Objects = new List<PersistObj>();
        private static readonly object Lock = new object();

        internal static void Add(PersistObj obj)
        {
            lock (Lock)
            {
                if (obj.IntOID == 0 || !Objects.Contains(obj))
                {
                    if (obj.IntOID == 0)
                    {
                        obj.IntOID = Objects.Count == 0 ? 1 : Objects.Max(stored => stored.IntOID) + 1;
                    }
                    Objects.Add(obj);
                }
            }
        }

        internal static List<PersistObj> All<T>()
        {
            lock (Lock)
            {
                return Objects.Where(obj => obj is T).ToList();
            }
        }

        /// <summary>
        /// Replaces the stored objects with those of the data file: each element is an object of the
        /// class that it names, its attributes are its properties (a reference to another object is
        /// that object's IntOID), and an element nested in another is attached to it.
        /// </summary>
        internal static void Load(string path)
        {
            var references = new List<Action<Dictionary<int, PersistObj>>>();
            var loaded = new List<PersistObj>();
            foreach (XElement element in XDocument.Load(path).Root.Elements())
            {
                LoadObject(element, null, loaded, references);
            }
            var byOID = loaded.ToDictionary(obj => obj.IntOID);
            foreach (var resolve in references)
            {
                resolve(byOID);
            }
            lock (Lock)
            {
                Objects.Clear();
                Objects.AddRange(loaded);
            }
        }

        private static void LoadObject(XElement element, PersistObj parent, List<PersistObj> loaded, List<Action<Dictionary<int, PersistObj>>> references)
        {
            Type type = typeof(Store).Assembly.GetTypes().First(t => t.Name == element.Name.LocalName && typeof(PersistObj).IsAssignableFrom(t));
            var obj = (PersistObj)Activator.CreateInstance(type);
            foreach (XAttribute attribute in element.Attributes())
            {
                PropertyInfo property = Query.Property(type, attribute.Name.LocalName);
                string value = attribute.Value;
                Type valueType = property.PropertyType;
                if (valueType == typeof(string) || valueType.IsValueType || valueType == typeof(object))
                {
                    property.SetValue(obj, Query.Convert(value, valueType));
                }
                else
                {
                    int oid = int.Parse(value);
                    references.Add(byOID => property.SetValue(obj, byOID[oid]));
                }
            }
            loaded.Add(obj);
            if (parent != null)
            {
                references.Add(byOID => parent.Attach(obj));
            }
            foreach (XElement child in element.Elements())
            {
                LoadObject(child, obj, loaded, references);
            }
        }
    }

    /// <summary>
    /// A WHERE clause of the forms that the programs write: field = value, field = 'text',
    /// field &gt;= #date#, field &lt;= #date#, field Like '%text%', NULL, joined by AND and OR with
    /// parentheses. Field names in any case; dates as en-US formats them.
    /// </summary>
    internal class Query
    {
        private static readonly CultureInfo EnUs = CultureInfo.GetCultureInfo(1033);
        private readonly List<string> tokens;
        private int position;
        private PersistObj current;

        internal Query(string where)
        {
            tokens = Regex.Matches(where ?? "", @"'(?:[^']|'')*'|#[^#]*#|>=|<=|[=()]|[^\s=<>()']+")
                .Cast<Match>().Select(match => match.Value).ToList();
            if (tokens.Count > 0 && tokens[0].Equals("WHERE", StringComparison.OrdinalIgnoreCase))
            {
                tokens.RemoveAt(0);
            }
        }

        internal bool Matches(PersistObj obj)
        {
            if (tokens.Count == 0)
            {
                return true;
            }
            current = obj;
            position = 0;
            return Or();
        }

        private string Next()
        {
            return position < tokens.Count ? tokens[position++] : "";
        }

        private bool Accept(string word)
        {
            if (position < tokens.Count && tokens[position].Equals(word, StringComparison.OrdinalIgnoreCase))
            {
                position++;
                return true;
            }
            return false;
        }

        private bool Or()
        {
            bool result = And();
            while (Accept("OR"))
            {
                result = And() | result;
            }
            return result;
        }

        private bool And()
        {
            bool result = Condition();
            while (Accept("AND"))
            {
                result = Condition() & result;
            }
            return result;
        }

        private bool Condition()
        {
            if (Accept("("))
            {
                bool result = Or();
                Accept(")");
                return result;
            }
            string field = Next();
            string op = Next();
            string literal = Next();
            PropertyInfo property = Property(current.GetType(), field);
            object value = property == null ? null : property.GetValue(current);
            if (value == null || literal.Equals("NULL", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (literal.StartsWith("#"))
            {
                int order = System.Convert.ToDateTime(value).CompareTo(DateTime.Parse(literal.Trim('#'), EnUs));
                return Compare(op, order);
            }
            string text = literal.StartsWith("'") ? literal.Substring(1, literal.Length - 2).Replace("''", "'") : literal;
            if (op.Equals("LIKE", StringComparison.OrdinalIgnoreCase))
            {
                string pattern = "^" + Regex.Escape(text).Replace("%", ".*").Replace("_", ".") + "$";
                return Regex.IsMatch(System.Convert.ToString(value, EnUs), pattern, RegexOptions.IgnoreCase);
            }
            double number;
            if (!(value is string) && double.TryParse(text, NumberStyles.Float, EnUs, out number))
            {
                return Compare(op, System.Convert.ToDouble(value is Enum ? System.Convert.ToInt32(value) : value, EnUs).CompareTo(number));
            }
            return Compare(op, string.Compare(System.Convert.ToString(value, EnUs), text, StringComparison.OrdinalIgnoreCase));
        }

        private static bool Compare(string op, int order)
        {
            switch (op)
            {
                case "=": return order == 0;
                case ">=": return order >= 0;
                case "<=": return order <= 0;
            }
            return false;
        }

        internal static PropertyInfo Property(Type type, string name)
        {
            return type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
        }

        internal static object Convert(string value, Type type)
        {
            if (type == typeof(bool))
            {
                return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value, true);
            }
            if (type == typeof(object) || type == typeof(DateTime))
            {
                return DateTime.Parse(value, CultureInfo.InvariantCulture);
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
