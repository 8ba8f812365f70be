// Stand-in for Firebase Cloud Firestore (Firebase.Firestore of the Xamarin binding): a small working in-memory
// database that lives for the process. Collections and documents by path, generated ids, batched writes applied
// atomically on Commit, queries comparing the stored values. Server and cache read the same data; every read and
// commit completes at once, so both TasksClass.Await and listeners work from any thread.
// At start it holds the server's initial data, if the app ships any: each Firestore/<collection>.json beside the
// program is { "<document id>": { "<field>": value } }.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Android.Gms.Tasks;
using Android.Runtime;

namespace Firebase.Firestore
{
    public enum Source { Default, Server, Cache }

    public class FirebaseFirestoreException : Java.Lang.Exception
    {
        /// <summary>
        /// Carries only a message here; Firestore's exception also has an error code, such as
        /// NOT_FOUND.
        /// </summary>
        public FirebaseFirestoreException(string message) : base(message) { }
    }

    public sealed class FirebaseFirestore : Java.Lang.Object
    {
        public static FirebaseFirestore Instance { get; } = new FirebaseFirestore();

        // collection path -> document id -> fields
        private readonly Dictionary<string, SortedDictionary<string, Dictionary<string, Java.Lang.Object>>> _collections =
            new Dictionary<string, SortedDictionary<string, Dictionary<string, Java.Lang.Object>>>();
        internal readonly object Gate = new object();

        private FirebaseFirestore()
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Firestore");
            if (!Directory.Exists(folder)) return;
            foreach (var file in Directory.GetFiles(folder, "*.json"))
                foreach (var document in System.Text.Json.JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
                    Store(Path.GetFileNameWithoutExtension(file) + "/" + document.Name,
                          document.Value.EnumerateObject().ToDictionary(f => f.Name, f => FromJson(f.Value)));
        }

        private static Java.Lang.Object FromJson(System.Text.Json.JsonElement value)
        {
            switch (value.ValueKind)
            {
                case System.Text.Json.JsonValueKind.String: return value.GetString();
                case System.Text.Json.JsonValueKind.Number: return value.TryGetInt64(out long l) ? (Java.Lang.Object)l : value.GetDouble();
                case System.Text.Json.JsonValueKind.True: return true;
                case System.Text.Json.JsonValueKind.False: return false;
                case System.Text.Json.JsonValueKind.Object: return new JavaDictionary<string, Java.Lang.Object>(value.EnumerateObject().ToDictionary(f => f.Name, f => FromJson(f.Value)));
                case System.Text.Json.JsonValueKind.Array: return new JavaList<Java.Lang.Object>(value.EnumerateArray().Select(FromJson));
                default: return null;
            }
        }

        public CollectionReference Collection(string path) => new CollectionReference(this, CheckPath(path, odd: true));

        public WriteBatch Batch() => new WriteBatch(this);

        internal static string CheckPath(string path, bool odd)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("Provided path must not be null or empty.");
            var segments = path.Split('/');
            if (segments.Any(s => s.Length == 0) || (segments.Length % 2 == 1) != odd)
                throw new ArgumentException($"Invalid {(odd ? "collection" : "document")} reference: {path}");
            return path;
        }

        internal static (string collection, string id) Split(string documentPath)
        {
            int slash = documentPath.LastIndexOf('/');
            return (documentPath.Substring(0, slash), documentPath.Substring(slash + 1));
        }

        internal Dictionary<string, Java.Lang.Object> Find(string documentPath)
        {
            var (collection, id) = Split(documentPath);
            return _collections.TryGetValue(collection, out var docs) && docs.TryGetValue(id, out var fields) ? fields : null;
        }

        internal IEnumerable<KeyValuePair<string, Dictionary<string, Java.Lang.Object>>> InCollection(string collection) =>
            _collections.TryGetValue(collection, out var docs) ? docs : Enumerable.Empty<KeyValuePair<string, Dictionary<string, Java.Lang.Object>>>();

        internal void Store(string documentPath, Dictionary<string, Java.Lang.Object> fields)
        {
            var (collection, id) = Split(documentPath);
            if (fields == null)
            {
                if (_collections.TryGetValue(collection, out var docs)) docs.Remove(id);
                return;
            }
            if (!_collections.TryGetValue(collection, out var existing))
                _collections[collection] = existing = new SortedDictionary<string, Dictionary<string, Java.Lang.Object>>(StringComparer.Ordinal);
            existing[id] = fields;
        }

        /// <summary>Copies a value into (or out of) the store: maps and lists deeply, Java values as they are.</summary>
        internal static Java.Lang.Object Copy(Java.Lang.Object value)
        {
            switch (value)
            {
                case null:
                case Java.Lang.String _:
                case Java.Lang.Boolean _:
                case Java.Lang.Long _:
                case Java.Lang.Double _:
                // A stored Date is read back as the same Date here, whereas Firestore stores it as
                // a timestamp and reads it back as a Timestamp value.
                case Java.Util.Date _:
                    return value;
                case IDictionary<string, Java.Lang.Object> map:
                    return new JavaDictionary<string, Java.Lang.Object>(CopyFields(map));
                case IEnumerable<Java.Lang.Object> list:
                    return new JavaList<Java.Lang.Object>(list.Select(Copy));
                default:
                    // Only strings, booleans, longs, doubles, dates, maps and lists are accepted
                    // here; Firestore also stores timestamps, geo points, blobs and document
                    // references.
                    throw new ArgumentException("Invalid data. Unsupported type: " + value.GetType().FullName);
            }
        }

        internal static Dictionary<string, Java.Lang.Object> CopyFields(IDictionary<string, Java.Lang.Object> fields) =>
            fields.ToDictionary(f => f.Key, f => Copy(f.Value));

        /// <summary>Firestore's ordering of two values of the same kind; null when they cannot be compared.</summary>
        internal static int? Compare(Java.Lang.Object a, Java.Lang.Object b)
        {
            if (a == null || b == null) return a == null && b == null ? 0 : (int?)null;
            if (a is Java.Util.Date d1) return b is Java.Util.Date d2 ? d1.Time.CompareTo(d2.Time) : (int?)null;
            object x = a.ToNetObject(), y = b.ToNetObject();
            // Ordinal comparison goes by UTF-16 code units, while Firestore orders strings by
            // their UTF-8 bytes, so characters outside the Basic Multilingual Plane can sort
            // differently.
            if (x is string s1 && y is string s2) return string.CompareOrdinal(s1, s2);
            if (x is bool b1 && y is bool b2) return b1.CompareTo(b2);
            if (x is long l1 && y is long l2) return l1.CompareTo(l2);
            if ((x is long || x is double) && (y is long || y is double)) return Convert.ToDouble(x).CompareTo(Convert.ToDouble(y));
            return null;
        }

        internal static string NewId()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var id = new char[20];
            for (int i = 0; i < id.Length; i++) id[i] = chars[RandomNumberGenerator.GetInt32(chars.Length)];
            return new string(id);
        }
    }

    public class Query : Java.Lang.Object
    {
        private enum Op { Equal, Greater, GreaterOrEqual, Less, LessOrEqual }

        internal readonly FirebaseFirestore Firestore;
        internal readonly string Path;
        private readonly (string Field, Op Op, Java.Lang.Object Value)[] _filters;
        private readonly long _limit;

        internal Query(FirebaseFirestore firestore, string path) : this(firestore, path, new (string, Op, Java.Lang.Object)[0], -1) { }

        private Query(FirebaseFirestore firestore, string path, (string, Op, Java.Lang.Object)[] filters, long limit)
        {
            Firestore = firestore; Path = path; _filters = filters; _limit = limit;
        }

        private Query Where(string field, Op op, Java.Lang.Object value) =>
            new Query(Firestore, Path, _filters.Append((field, op, Copy(value))).ToArray(), _limit);

        private static Java.Lang.Object Copy(Java.Lang.Object value) => FirebaseFirestore.Copy(value);

        public Query WhereEqualTo(string field, Java.Lang.Object value) => Where(field, Op.Equal, value);
        public Query WhereGreaterThan(string field, Java.Lang.Object value) => Where(field, Op.Greater, value);
        public Query WhereGreaterThanOrEqualTo(string field, Java.Lang.Object value) => Where(field, Op.GreaterOrEqual, value);
        public Query WhereLessThan(string field, Java.Lang.Object value) => Where(field, Op.Less, value);
        public Query WhereLessThanOrEqualTo(string field, Java.Lang.Object value) => Where(field, Op.LessOrEqual, value);
        /// <summary>
        /// Any value is accepted here: zero gives no documents and a negative value means no limit,
        /// whereas Firestore refuses a limit that is not positive.
        /// </summary>
        public Query Limit(long limit) => new Query(Firestore, Path, _filters, limit);

        public Task Get() => Get(Source.Default);

        public Task Get(Source source)
        {
            lock (Firestore.Gate)
            {
                var found = Firestore.InCollection(Path).Where(doc => _filters.All(f => Matches(doc.Value, f)));
                // With a range filter Firestore orders by that field first, then by document id.
                var range = _filters.FirstOrDefault(f => f.Op != Op.Equal).Field;
                if (range != null)
                    found = found.OrderBy(doc => doc.Value[range], Comparer<Java.Lang.Object>.Create((a, b) => FirebaseFirestore.Compare(a, b) ?? 0));
                if (_limit >= 0) found = found.Take((int)Math.Min(_limit, int.MaxValue));
                var documents = found.Select(doc => new DocumentSnapshot(doc.Key, doc.Value)).ToList();
                return Task.FromResult(new QuerySnapshot(documents));
            }
        }

        private static bool Matches(Dictionary<string, Java.Lang.Object> fields, (string Field, Op Op, Java.Lang.Object Value) filter)
        {
            if (!fields.TryGetValue(filter.Field, out var stored)) return false;
            var order = FirebaseFirestore.Compare(stored, filter.Value);
            if (order == null) return false;
            switch (filter.Op)
            {
                case Op.Equal: return order == 0;
                case Op.Greater: return stored != null && order > 0;
                case Op.GreaterOrEqual: return stored != null && order >= 0;
                case Op.Less: return stored != null && order < 0;
                default: return stored != null && order <= 0;
            }
        }
    }

    public class CollectionReference : Query
    {
        internal CollectionReference(FirebaseFirestore firestore, string path) : base(firestore, path) { }

        /// <summary>A reference to a new document with a unique generated id; nothing is written yet.</summary>
        public DocumentReference Document() => new DocumentReference(Firestore, Path + "/" + FirebaseFirestore.NewId());

        public DocumentReference Document(string path) =>
            new DocumentReference(Firestore, FirebaseFirestore.CheckPath(Path + "/" + path, odd: false));
    }

    public class DocumentReference : Java.Lang.Object
    {
        private readonly FirebaseFirestore _firestore;

        internal DocumentReference(FirebaseFirestore firestore, string path) { _firestore = firestore; Path = path; }

        public string Path { get; }
        public string Id => FirebaseFirestore.Split(Path).id;

        public CollectionReference Collection(string path) =>
            new CollectionReference(_firestore, FirebaseFirestore.CheckPath(Path + "/" + path, odd: true));

        public Task Get() => Get(Source.Default);

        public Task Get(Source source)
        {
            lock (_firestore.Gate) return Task.FromResult(new DocumentSnapshot(Id, _firestore.Find(Path)));
        }

        public Task Delete()
        {
            lock (_firestore.Gate) _firestore.Store(Path, null);
            return Task.FromResult(null);
        }
    }

    public class DocumentSnapshot : Java.Lang.Object
    {
        internal DocumentSnapshot(string id, Dictionary<string, Java.Lang.Object> fields)
        {
            Id = id;
            Data = fields == null ? null : new JavaDictionary<string, Java.Lang.Object>(FirebaseFirestore.CopyFields(fields));
        }

        public string Id { get; }
        /// <summary>The document's fields; null when the document does not exist.</summary>
        public IDictionary<string, Java.Lang.Object> Data { get; }
        public bool Exists() => Data != null;
    }

    public class QuerySnapshot : Java.Lang.Object
    {
        internal QuerySnapshot(IList<DocumentSnapshot> documents) { Documents = documents; }
        public IList<DocumentSnapshot> Documents { get; }
    }

    /// <summary>Writes collected and applied together on Commit; an Update of a missing document fails them all.</summary>
    public class WriteBatch : Java.Lang.Object
    {
        private readonly FirebaseFirestore _firestore;
        private readonly List<(string Path, bool IsUpdate, Dictionary<string, Java.Lang.Object> Fields)> _writes =
            new List<(string, bool, Dictionary<string, Java.Lang.Object>)>();

        internal WriteBatch(FirebaseFirestore firestore) { _firestore = firestore; }

        public WriteBatch Set(DocumentReference document, Java.Lang.Object data)
        {
            if (!(data is IDictionary<string, Java.Lang.Object> fields)) throw new ArgumentException("Invalid data. Data must be a map.");
            _writes.Add((document.Path, false, FirebaseFirestore.CopyFields(fields)));
            return this;
        }

        public WriteBatch Update(DocumentReference document, IDictionary<string, Java.Lang.Object> data)
        {
            _writes.Add((document.Path, true, FirebaseFirestore.CopyFields(data)));
            return this;
        }

        public WriteBatch Delete(DocumentReference document)
        {
            _writes.Add((document.Path, false, null));
            return this;
        }

        public Task Commit()
        {
            lock (_firestore.Gate)
            {
                var result = new Dictionary<string, Dictionary<string, Java.Lang.Object>>();
                foreach (var (path, isUpdate, fields) in _writes)
                {
                    var current = result.TryGetValue(path, out var written) ? written : _firestore.Find(path);
                    if (!isUpdate) { result[path] = fields; continue; }
                    if (current == null)
                        return Task.FromException(new FirebaseFirestoreException("NOT_FOUND: No document to update: " + path));
                    var updated = new Dictionary<string, Java.Lang.Object>(current);
                    // Each key replaces a top-level field just as written, whereas Firestore reads
                    // a dotted key in an update as a path into nested maps.
                    foreach (var field in fields) updated[field.Key] = field.Value;
                    result[path] = updated;
                }
                foreach (var write in result) _firestore.Store(write.Key, write.Value);
                return Task.FromResult(null);
            }
        }
    }
}
