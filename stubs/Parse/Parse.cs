// Stand-in for the Parse client and the game's Parse server: every saved object lives in one JSON
// file (PARSE_STORE_FILE, by default one file in the system temp folder), read by every query, so
// two player programs see each other's saves. Nothing goes over the network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Parse
{
    /// <summary>
    /// Imitates the Parse client with a local store. Every task it returns is already complete, and
    /// every save or query reads or writes the store before the call returns.
    /// </summary>
    public static class ParseClient
    {
        public class Configuration
        {
            public string ApplicationId { get; set; }
            public string WindowsKey { get; set; }
            public string Server { get; set; }
        }

        /// <summary>
        /// The configuration is ignored here, while the real client keeps it for later requests.
        /// </summary>
        public static void Initialize(Configuration configuration)
        {
        }
    }

    public class ParseException : Exception
    {
        public enum ErrorCode
        {
            ObjectNotFound = 101
        }

        public ParseException(ErrorCode code, string message) : base(message)
        {
            Code = code;
        }

        public ErrorCode Code { get; private set; }
    }

    public class ParseObject
    {
        internal JObject data = new JObject();
        readonly HashSet<string> dirty = new HashSet<string>();

        public ParseObject(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }

        public string ObjectId { get; internal set; }

        public bool IsDataAvailable { get; internal set; }

        /// <summary>
        /// This stub has only a setter, while the real ParseObject indexer can also read a value
        /// back.
        /// </summary>
        public object this[string key]
        {
            set
            {
                data[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                dirty.Add(key);
            }
        }

        public bool ContainsKey(string key)
        {
            return data.ContainsKey(key);
        }

        public T Get<T>(string key)
        {
            JToken value;
            if (!data.TryGetValue(key, out value))
            {
                throw new KeyNotFoundException("The given key was not present in the dictionary.");
            }
            return value.ToObject<T>();
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className);
        }

        /// <summary>Sends the keys set since the last save, as the client does; a new object gets its objectId.</summary>
        public Task SaveAsync()
        {
            // Here the write ends before SaveAsync returns, and the task is already complete. The
            // real client saves over the network and completes later.
            Store.Update(all =>
            {
                JArray rows = all[ClassName] as JArray ?? (JArray)(all[ClassName] = new JArray());
                JObject row = rows.OfType<JObject>().FirstOrDefault(r => ObjectId != null && (string)r["objectId"] == ObjectId);
                if (row == null)
                {
                    ObjectId = ObjectId ?? Guid.NewGuid().ToString("N").Substring(0, 10);
                    row = new JObject { ["objectId"] = ObjectId };
                    rows.Add(row);
                }
                foreach (string key in dirty)
                {
                    row[key] = data[key].DeepClone();
                }
            });
            dirty.Clear();
            IsDataAvailable = true;
            return Task.CompletedTask;
        }

        internal static ParseObject FromRow(string className, JObject row)
        {
            var obj = new ParseObject(className) { ObjectId = (string)row["objectId"], IsDataAvailable = true };
            foreach (KeyValuePair<string, JToken> pair in row)
            {
                if (pair.Key != "objectId")
                {
                    obj.data[pair.Key] = pair.Value.DeepClone();
                }
            }
            return obj;
        }
    }

    /// <summary>Queries answered as Parse Server answers them.</summary>
    public class ParseQuery<T> where T : ParseObject
    {
        readonly string className;
        readonly List<Func<JObject, bool>> constraints = new List<Func<JObject, bool>>();
        readonly List<KeyValuePair<string, bool>> orders = new List<KeyValuePair<string, bool>>();
        int limit = 100;

        internal ParseQuery(string className)
        {
            this.className = className;
        }

        ParseQuery<T> With(Func<JObject, bool> constraint, string orderKey = null, bool descending = false, int? newLimit = null)
        {
            var query = new ParseQuery<T>(className) { limit = newLimit ?? limit };
            query.constraints.AddRange(constraints);
            query.orders.AddRange(orders);
            if (constraint != null)
            {
                query.constraints.Add(constraint);
            }
            if (orderKey != null)
            {
                query.orders.Add(new KeyValuePair<string, bool>(orderKey, descending));
            }
            return query;
        }

        static bool IsNumber(JToken t)
        {
            return t.Type == JTokenType.Integer || t.Type == JTokenType.Float;
        }

        static bool Same(JToken stored, object value)
        {
            if (stored == null)
            {
                return false;
            }
            JToken wanted = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            return IsNumber(stored) && IsNumber(wanted) ? (double)stored == (double)wanted : JToken.DeepEquals(stored, wanted);
        }

        ParseQuery<T> Compare(string key, object value, Func<int, bool> accept)
        {
            return With(row =>
            {
                JToken stored = row[key];
                return stored != null && IsNumber(stored) && accept(((double)stored).CompareTo(Convert.ToDouble(value)));
            });
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            return With(row => Same(row[key], value));
        }

        public ParseQuery<T> WhereNotEqualTo(string key, object value)
        {
            return With(row => !Same(row[key], value));
        }

        public ParseQuery<T> WhereGreaterThan(string key, object value)
        {
            return Compare(key, value, c => c > 0);
        }

        public ParseQuery<T> WhereGreaterThanOrEqualTo(string key, object value)
        {
            return Compare(key, value, c => c >= 0);
        }

        public ParseQuery<T> WhereLessThan(string key, object value)
        {
            return Compare(key, value, c => c < 0);
        }

        public ParseQuery<T> WhereLessThanOrEqualTo(string key, object value)
        {
            return Compare(key, value, c => c <= 0);
        }

        public ParseQuery<T> OrderBy(string key)
        {
            // This stub appends to any earlier ordering, while the real OrderBy and
            // OrderByDescending replace it.
            return With(null, key, false);
        }

        public ParseQuery<T> OrderByDescending(string key)
        {
            return With(null, key, true);
        }

        public ParseQuery<T> ThenByDescending(string key)
        {
            // This stub accepts ThenByDescending with no earlier ordering, which the real client
            // rejects.
            return With(null, key, true);
        }

        public ParseQuery<T> Limit(int count)
        {
            return With(null, null, false, count);
        }

        List<JObject> Matches()
        {
            JObject all = Store.Read();
            IEnumerable<JObject> rows = (all[className] as JArray ?? new JArray()).OfType<JObject>().Where(r => constraints.All(c => c(r)));
            IOrderedEnumerable<JObject> sorted = null;
            foreach (KeyValuePair<string, bool> order in orders)
            {
                Func<JObject, JToken> key = r => r[order.Key];
                if (sorted == null)
                {
                    sorted = order.Value ? rows.OrderByDescending(key, TokenOrder.Instance) : rows.OrderBy(key, TokenOrder.Instance);
                }
                else
                {
                    sorted = order.Value ? sorted.ThenByDescending(key, TokenOrder.Instance) : sorted.ThenBy(key, TokenOrder.Instance);
                }
            }
            return (sorted ?? rows).ToList();
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            IEnumerable<T> found = Matches().Take(limit).Select(r => (T)ParseObject.FromRow(className, r)).ToList();
            return Task.FromResult(found);
        }

        public Task<int> CountAsync()
        {
            return Task.FromResult(Matches().Count);
        }

        public Task<T> FirstAsync()
        {
            JObject first = Matches().FirstOrDefault();
            return first == null
                ? Task.FromException<T>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "No results matched the query."))
                : Task.FromResult((T)ParseObject.FromRow(className, first));
        }
    }

    /// <summary>Missing values sort first, then numbers, then strings.</summary>
    class TokenOrder : IComparer<JToken>
    {
        public static readonly TokenOrder Instance = new TokenOrder();

        public int Compare(JToken a, JToken b)
        {
            int rankA = Rank(a), rankB = Rank(b);
            if (rankA != rankB || rankA == 0)
            {
                return rankA.CompareTo(rankB);
            }
            return rankA == 1 ? ((double)a).CompareTo((double)b) : string.CompareOrdinal(a.ToString(), b.ToString());
        }

        static int Rank(JToken t)
        {
            if (t == null || t.Type == JTokenType.Null)
            {
                return 0;
            }
            return t.Type == JTokenType.Integer || t.Type == JTokenType.Float ? 1 : 2;
        }
    }

    /// <summary>The server's data: one JSON object of class name to rows, locked while it is changed.</summary>
    static class Store
    {
        static string Path
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("PARSE_STORE_FILE");
                return string.IsNullOrEmpty(file) ? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "parse-standin-store.json") : file;
            }
        }

        static FileStream Open()
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(Path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 200)
                {
                    Thread.Sleep(10);
                }
            }
        }

        static JObject Parse(FileStream stream)
        {
            string text = new StreamReader(stream).ReadToEnd();
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }

        public static JObject Read()
        {
            using (FileStream stream = Open())
            {
                return Parse(stream);
            }
        }

        public static void Update(Action<JObject> change)
        {
            using (FileStream stream = Open())
            {
                JObject all = Parse(stream);
                change(all);
                stream.SetLength(0);
                stream.Position = 0;
                var writer = new StreamWriter(stream);
                writer.Write(all.ToString(Formatting.Indented));
                writer.Flush();
            }
        }
    }
}
