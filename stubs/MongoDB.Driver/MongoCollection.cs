// Stand-in for the MongoDB driver's collections (no server can be had): documents are kept as BSON,
// written and read through MongoDB.Bson's serializers and class maps as a server round trip would;
// filters and LINQ queries run over the documents read back, and unique indexes refuse duplicates.
// Each collection appends its writes to a file (see DocumentStore), so a restart finds it as it was.
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver.Linq;

namespace MongoDB.Driver
{
    public interface IMongoCollection<TDocument>
    {
        string CollectionName { get; }
        IMongoDatabase Database { get; }
        IMongoIndexManager<TDocument> Indexes { get; }

        Task InsertOneAsync(TDocument document, CancellationToken cancellationToken = default);
        Task InsertManyAsync(IEnumerable<TDocument> documents, CancellationToken cancellationToken = default);
        ReplaceOneResult ReplaceOne(FilterDefinition<TDocument> filter, TDocument replacement, ReplaceOptions? options = null, CancellationToken cancellationToken = default);
        Task<ReplaceOneResult> ReplaceOneAsync(FilterDefinition<TDocument> filter, TDocument replacement, ReplaceOptions? options = null, CancellationToken cancellationToken = default);
        Task<DeleteResult> DeleteOneAsync(FilterDefinition<TDocument> filter, CancellationToken cancellationToken = default);
        Task<DeleteResult> DeleteManyAsync(FilterDefinition<TDocument> filter, CancellationToken cancellationToken = default);
        Task<TDocument> FindOneAndUpdateAsync(FilterDefinition<TDocument> filter, UpdateDefinition<TDocument> update, CancellationToken cancellationToken = default);
        Task<UpdateResult> UpdateManyAsync(FilterDefinition<TDocument> filter, UpdateDefinition<TDocument> update, CancellationToken cancellationToken = default);

        /// <summary>The documents as they are stored when the query runs.</summary>
        IMongoQueryable<TDocument> AsQueryable(AggregateOptions? aggregateOptions = null);
    }

    public interface IMongoIndexManager<TDocument>
    {
        string CreateOne(CreateIndexModel<TDocument> model, CancellationToken cancellationToken = default);
        Task<string> CreateOneAsync(CreateIndexModel<TDocument> model, CancellationToken cancellationToken = default);
    }

    internal sealed record IndexSpec(string Name, IReadOnlyList<(string Path, int Direction)> Keys, bool Unique, bool Sparse);

    /// <summary>
    /// A collection's documents and indexes, with every write appended to its file as a BSON record:
    /// {put: document} (replaces the document of that _id or adds it), {delete: _id} or {index: spec}.
    /// Loading replays the file, then writes it anew with the live documents and indexes only.
    /// </summary>
    internal sealed class DocumentStore
    {
        private static readonly IndexSpec IdIndex = new("_id_", new[] { ("_id", 1) }, true, false);
        private readonly string _file;
        private FileStream? _log;

        public DocumentStore(string fullName, string file)
        {
            FullName = fullName;
            _file = file;
            Indexes.Add(IdIndex);
            Load();
        }

        public string FullName { get; }
        public object Gate { get; } = new();
        public List<BsonDocument> Documents { get; } = new();
        public List<IndexSpec> Indexes { get; } = new();

        private void Load()
        {
            if (File.Exists(_file))
            {
                var bytes = File.ReadAllBytes(_file);
                var documents = new List<BsonDocument?>();
                var positions = new Dictionary<BsonValue, int>();
                for (var offset = 0; offset + 4 <= bytes.Length;)
                {
                    var length = BitConverter.ToInt32(bytes, offset);
                    // A record cut short by a crash during its write ends the log.
                    if (length < 5 || offset + length > bytes.Length) break;
                    var record = BsonSerializer.Deserialize<BsonDocument>(new MemoryStream(bytes, offset, length));
                    offset += length;
                    if (record.TryGetValue("put", out var put))
                    {
                        if (positions.TryGetValue(put["_id"], out var at)) documents[at] = put.AsBsonDocument;
                        else
                        {
                            positions[put["_id"]] = documents.Count;
                            documents.Add(put.AsBsonDocument);
                        }
                    }
                    else if (record.TryGetValue("delete", out var id) && positions.Remove(id, out var at))
                        documents[at] = null;
                    else if (record.TryGetValue("index", out var index))
                        Indexes.Add(new IndexSpec(index["name"].AsString,
                            index["keys"].AsBsonArray.Select(key => (key["path"].AsString, key["direction"].AsInt32)).ToList(),
                            index["unique"].AsBoolean, index["sparse"].AsBoolean));
                }

                Documents.AddRange(documents.OfType<BsonDocument>());
            }

            Directory.CreateDirectory(Path.GetDirectoryName(_file)!);
            var temp = _file + ".tmp";
            using (var compacted = File.Create(temp))
            {
                foreach (var index in Indexes.Skip(1)) compacted.Write(IndexRecord(index).ToBson());
                foreach (var document in Documents) compacted.Write(new BsonDocument("put", document).ToBson());
            }

            File.Move(temp, _file, true);
            _log = new FileStream(_file, FileMode.Append, FileAccess.Write, FileShare.Read);
        }

        private static BsonDocument IndexRecord(IndexSpec index) => new("index", new BsonDocument
        {
            { "name", index.Name },
            { "keys", new BsonArray(index.Keys.Select(key => new BsonDocument { { "path", key.Path }, { "direction", key.Direction } })) },
            { "unique", index.Unique },
            { "sparse", index.Sparse }
        });

        private void Append(BsonDocument record)
        {
            if (_log == null) return;
            _log.Write(record.ToBson());
            _log.Flush();
        }

        public void Add(BsonDocument document)
        {
            Documents.Add(document);
            Append(new BsonDocument("put", document));
        }

        public void Replace(int index, BsonDocument document)
        {
            Documents[index] = document;
            Append(new BsonDocument("put", document));
        }

        public void RemoveAt(int index)
        {
            Append(new BsonDocument("delete", Documents[index]["_id"]));
            Documents.RemoveAt(index);
        }

        public void AddIndex(IndexSpec index)
        {
            Indexes.Add(index);
            Append(IndexRecord(index));
        }

        /// <summary>Closes the file and deletes it: the collection is dropped.</summary>
        public void Drop()
        {
            lock (Gate)
            {
                _log?.Dispose();
                _log = null;
                File.Delete(_file);
            }
        }

        /// <summary>The index key of a document, or null when a sparse index leaves it out.</summary>
        public static BsonArray? KeyOf(IndexSpec index, BsonDocument document)
        {
            var values = index.Keys.Select(key => Lookup(document, key.Path)).ToList();
            if (index.Sparse && values.All(value => value == null)) return null;
            return new BsonArray(values.Select(value => value ?? BsonNull.Value));
        }

        private static BsonValue? Lookup(BsonDocument document, string path)
        {
            BsonValue current = document;
            foreach (var part in path.Split('.'))
            {
                if (current is not BsonDocument subDocument || !subDocument.TryGetValue(part, out current)) return null;
            }

            return current;
        }

        /// <summary>Refuses a document whose key in a unique index another document holds already.</summary>
        public void CheckUnique(BsonDocument document, int replacing)
        {
            foreach (var index in Indexes.Where(index => index.Unique))
            {
                var key = KeyOf(index, document);
                if (key == null) continue;
                for (var i = 0; i < Documents.Count; i++)
                {
                    if (i != replacing && key.Equals(KeyOf(index, Documents[i])))
                        throw new MongoWriteException($"E11000 duplicate key error collection: {FullName} index: {index.Name} dup key: {key}");
                }
            }
        }
    }

    internal sealed class MongoCollection<TDocument> : IMongoCollection<TDocument>, IMongoIndexManager<TDocument>
    {
        private readonly LocalDatabase _database;

        public MongoCollection(LocalDatabase database, string name)
        {
            _database = database;
            CollectionName = name;
        }

        public string CollectionName { get; }
        public IMongoDatabase Database => _database;
        public IMongoIndexManager<TDocument> Indexes => this;

        private DocumentStore Store => _database.Store(CollectionName);

        private static BsonDocument Serialize(TDocument document) => Serialize(document, out _);

        /// <summary>A document without an _id gets a new ObjectId, as the driver gives it on insert.</summary>
        private static BsonDocument Serialize(TDocument document, out bool idGenerated)
        {
            // An _id is generated here only when none is serialized, and the new id is never set
            // back on the caller's object, whereas the driver also fills an id member that holds
            // its empty value and assigns the generated id to it.
            var bson = document.ToBsonDocument(typeof(TDocument));
            idGenerated = !bson.Contains("_id");
            if (idGenerated) bson.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
            return bson;
        }

        private static TDocument Deserialize(BsonDocument bson) => BsonSerializer.Deserialize<TDocument>(bson);

        /// <summary>
        /// The aggregate options are ignored, and every query loads and deserializes all documents
        /// of the collection.
        /// </summary>
        public IMongoQueryable<TDocument> AsQueryable(AggregateOptions? aggregateOptions = null) =>
            new MongoQueryable<TDocument>(new MongoQueryProvider(() =>
            {
                var store = Store;
                lock (store.Gate) return store.Documents.ToList().Select(Deserialize).ToList().AsQueryable();
            }));

        /// <summary>
        /// Operations run synchronously on the caller's thread and return a completed or faulted
        /// task, and cancellation tokens are ignored throughout, unlike the driver.
        /// </summary>
        private static Task<T> Run<T>(Func<T> operation)
        {
            try
            {
                return Task.FromResult(operation());
            }
            catch (Exception ex)
            {
                return Task.FromException<T>(ex);
            }
        }

        /// <summary>
        /// A filter on the id compares the stored _id values, as the server's _id index does; any
        /// other filter runs over the documents read back.
        /// </summary>
        private static int IndexOf(DocumentStore store, FilterDefinition<TDocument> filter, int start = 0)
        {
            var id = (filter as ExpressionFilterDefinition<TDocument>)?.IdValue(BsonSerializer.LookupSerializer<TDocument>());
            for (var i = start; i < store.Documents.Count; i++)
            {
                if (id != null ? store.Documents[i]["_id"].Equals(id) : filter.Matches(Deserialize(store.Documents[i]))) return i;
            }

            return -1;
        }

        private static void Insert(DocumentStore store, TDocument document)
        {
            var bson = Serialize(document);
            store.CheckUnique(bson, -1);
            store.Add(bson);
        }

        public Task InsertOneAsync(TDocument document, CancellationToken cancellationToken = default) =>
            InsertManyAsync(new[] { document }, cancellationToken);

        /// <summary>
        /// A duplicate key stops the insert with a MongoWriteException and leaves the earlier
        /// documents inserted; the driver's InsertMany reports this as a MongoBulkWriteException
        /// instead.
        /// </summary>
        public Task InsertManyAsync(IEnumerable<TDocument> documents, CancellationToken cancellationToken = default) =>
            Run(() =>
            {
                var store = Store;
                lock (store.Gate)
                {
                    foreach (var document in documents) Insert(store, document);
                }

                return true;
            });

        public ReplaceOneResult ReplaceOne(FilterDefinition<TDocument> filter, TDocument replacement, ReplaceOptions? options = null,
            CancellationToken cancellationToken = default)
        {
            var store = Store;
            lock (store.Gate)
            {
                var index = IndexOf(store, filter);
                if (index < 0)
                {
                    if (options?.IsUpsert != true) return new ReplaceOneResult(0, 0, null);
                    Insert(store, replacement);
                    return new ReplaceOneResult(0, 0, store.Documents[^1]["_id"]);
                }

                // A document type without an id member keeps the stored id; another id may not change.
                var bson = Serialize(replacement, out var idGenerated);
                var id = store.Documents[index]["_id"];
                if (idGenerated) bson["_id"] = id;
                else if (bson["_id"] != id)
                    throw new MongoWriteException($"After applying the update, the (immutable) field '_id' was found to have been altered to _id: {bson["_id"]}");

                store.CheckUnique(bson, index);
                store.Replace(index, bson);
                // The counts are always 1 and 1 here, where a server reports a modified count of 0
                // when the replacement equals the stored document.
                return new ReplaceOneResult(1, 1, null);
            }
        }

        public Task<ReplaceOneResult> ReplaceOneAsync(FilterDefinition<TDocument> filter, TDocument replacement, ReplaceOptions? options = null,
            CancellationToken cancellationToken = default) =>
            Run(() => ReplaceOne(filter, replacement, options, cancellationToken));

        private Task<DeleteResult> Delete(FilterDefinition<TDocument> filter, bool many) =>
            Run(() =>
            {
                var store = Store;
                lock (store.Gate)
                {
                    long deleted = 0;
                    for (var index = IndexOf(store, filter); index >= 0; index = many ? IndexOf(store, filter, index) : -1)
                    {
                        store.RemoveAt(index);
                        deleted++;
                    }

                    return new DeleteResult(deleted);
                }
            });

        public Task<DeleteResult> DeleteOneAsync(FilterDefinition<TDocument> filter, CancellationToken cancellationToken = default) =>
            Delete(filter, false);

        public Task<DeleteResult> DeleteManyAsync(FilterDefinition<TDocument> filter, CancellationToken cancellationToken = default) =>
            Delete(filter, true);

        private static void Update(DocumentStore store, int index, UpdateDefinition<TDocument> update)
        {
            // Each update deserializes the document, changes the object and stores its whole
            // serialization again, where a server applies only the named operators, so stored
            // elements that the class map drops on reading are lost here.
            var document = Deserialize(store.Documents[index]);
            update.Apply(document!);
            var bson = Serialize(document, out var idGenerated);
            if (idGenerated) bson["_id"] = store.Documents[index]["_id"];
            store.CheckUnique(bson, index);
            store.Replace(index, bson);
        }

        /// <summary>Returns the document as it was before the update, or the default when none matches.</summary>
        public Task<TDocument> FindOneAndUpdateAsync(FilterDefinition<TDocument> filter, UpdateDefinition<TDocument> update,
            CancellationToken cancellationToken = default) =>
            Run(() =>
            {
                var store = Store;
                lock (store.Gate)
                {
                    var index = IndexOf(store, filter);
                    if (index < 0) return default!;
                    var before = Deserialize(store.Documents[index]);
                    Update(store, index, update);
                    return before;
                }
            });

        public Task<UpdateResult> UpdateManyAsync(FilterDefinition<TDocument> filter, UpdateDefinition<TDocument> update,
            CancellationToken cancellationToken = default) =>
            Run(() =>
            {
                var store = Store;
                lock (store.Gate)
                {
                    long matched = 0;
                    for (var index = IndexOf(store, filter); index >= 0; index = IndexOf(store, filter, index + 1))
                    {
                        Update(store, index, update);
                        matched++;
                    }

                    // The modified count always equals the matched count here, while a server
                    // counts only the documents the update actually changed.
                    return new UpdateResult(matched, matched);
                }
            });

        public string CreateOne(CreateIndexModel<TDocument> model, CancellationToken cancellationToken = default)
        {
            var keys = model.Keys.Render(BsonSerializer.LookupSerializer<TDocument>());
            var options = model.Options ?? new CreateIndexOptions();
            var index = new IndexSpec(options.Name ?? string.Join("_", keys.Select(key => $"{key.Path}_{key.Direction}")),
                keys, options.Unique == true, options.Sparse == true);

            var store = Store;
            lock (store.Gate)
            {
                var existing = store.Indexes.FirstOrDefault(item => item.Name == index.Name);
                if (existing != null)
                {
                    if (existing.Unique == index.Unique && existing.Sparse == index.Sparse && existing.Keys.SequenceEqual(index.Keys))
                        return existing.Name;
                    throw new MongoCommandException($"Index with name: {index.Name} already exists with different options", new BsonDocument("createIndexes", CollectionName));
                }

                if (index.Unique)
                {
                    var keysInUse = store.Documents.Select(document => DocumentStore.KeyOf(index, document)).Where(key => key != null).ToList();
                    if (keysInUse.Distinct().Count() != keysInUse.Count)
                        throw new MongoCommandException($"Index build failed: E11000 duplicate key error collection: {store.FullName} index: {index.Name}",
                            new BsonDocument("createIndexes", CollectionName));
                }

                store.AddIndex(index);
                return index.Name;
            }
        }

        public Task<string> CreateOneAsync(CreateIndexModel<TDocument> model, CancellationToken cancellationToken = default) =>
            Run(() => CreateOne(model, cancellationToken));
    }
}
