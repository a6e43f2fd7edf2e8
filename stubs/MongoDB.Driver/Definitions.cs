// Stand-in for the MongoDB driver's definitions (no server can be had): filters, updates and index
// keys built from expressions, with the options and results the callers use.
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoDB.Driver
{
    public static class Builders<TDocument>
    {
        public static FilterDefinitionBuilder<TDocument> Filter { get; } = new();
        public static UpdateDefinitionBuilder<TDocument> Update { get; } = new();
        public static IndexKeysDefinitionBuilder<TDocument> IndexKeys { get; } = new();
    }

    public abstract class FilterDefinition<TDocument>
    {
        /// <summary>
        /// Filters are tested here by running the compiled expression on each document read back as
        /// an object, so any C# predicate works and follows .NET semantics; the driver instead
        /// renders a filter to a BSON query that the server evaluates, and throws for expressions
        /// it cannot translate.
        /// </summary>
        internal abstract bool Matches(TDocument document);

        public static implicit operator FilterDefinition<TDocument>(Expression<Func<TDocument, bool>> predicate) =>
            new ExpressionFilterDefinition<TDocument>(predicate);
    }

    public sealed class ExpressionFilterDefinition<TDocument> : FilterDefinition<TDocument>
    {
        private readonly Lazy<Func<TDocument, bool>> _predicate;

        public ExpressionFilterDefinition(Expression<Func<TDocument, bool>> expression)
        {
            Expression = expression;
            _predicate = new Lazy<Func<TDocument, bool>>(expression.Compile);
        }

        public Expression<Func<TDocument, bool>> Expression { get; }

        internal override bool Matches(TDocument document) => _predicate.Value(document);

        /// <summary>For "document.Member == value" on the member stored as _id: that value in BSON, else null.</summary>
        internal BsonValue? IdValue(IBsonSerializer serializer)
        {
            if (Expression.Body is not BinaryExpression { NodeType: ExpressionType.Equal } equal) return null;
            var parameter = Expression.Parameters[0];
            var (member, value) = Members.IsMemberOf(equal.Left, parameter) ? (equal.Left, equal.Right) : (equal.Right, equal.Left);
            if (!Members.IsMemberOf(member, parameter) || Members.Uses(value, parameter)) return null;
            var name = ((MemberExpression)Members.Unconvert(member)).Member.Name;
            if (serializer is not IBsonDocumentSerializer document || !document.TryGetMemberSerializationInfo(name, out var info) || info.ElementName != "_id")
                return null;

            var wrapper = new BsonDocument();
            using (var writer = new MongoDB.Bson.IO.BsonDocumentWriter(wrapper))
            {
                writer.WriteStartDocument();
                writer.WriteName("_id");
                info.Serializer.Serialize(BsonSerializationContext.CreateRoot(writer),
                    System.Linq.Expressions.Expression.Lambda(Members.Unconvert(value)).Compile().DynamicInvoke());
                writer.WriteEndDocument();
            }

            return wrapper["_id"];
        }
    }

    public sealed class FilterDefinitionBuilder<TDocument>
    {
        /// <summary>
        /// Eq here compares the field's CLR value with object.Equals instead of rendering an $eq on
        /// the serialized value, so the result follows the type's Equals rather than BSON equality.
        /// </summary>
        public FilterDefinition<TDocument> Eq<TField>(Expression<Func<TDocument, TField>> field, TField value)
        {
            var parameter = field.Parameters[0];
            var equal = Expression.Call(typeof(object).GetMethod(nameof(object.Equals), new[] { typeof(object), typeof(object) })!,
                Expression.Convert(field.Body, typeof(object)), Expression.Constant(value, typeof(object)));
            return new ExpressionFilterDefinition<TDocument>(Expression.Lambda<Func<TDocument, bool>>(equal, parameter));
        }
    }

    /// <summary>Changes applied in order to a document read back from its collection.</summary>
    public sealed class UpdateDefinition<TDocument>
    {
        private readonly IReadOnlyList<Action<object>> _changes;

        internal UpdateDefinition(IReadOnlyList<Action<object>> changes)
        {
            _changes = changes;
        }

        /// <summary>
        /// An update here changes the deserialized object by reflection, and the whole document is
        /// then written back, whereas the driver sends $set and $push operators that touch only the
        /// named elements.
        /// </summary>
        internal void Apply(object document)
        {
            foreach (var change in _changes) change(document);
        }

        private UpdateDefinition<TDocument> With(Action<object> change) => new(_changes.Append(change).ToList());

        public UpdateDefinition<TDocument> Set<TField>(Expression<Func<TDocument, TField>> field, TField value) =>
            With(document => Members.Assign(document, field, value));

        public UpdateDefinition<TDocument> PushEach<TItem>(Expression<Func<TDocument, IEnumerable<TItem>>> field, IEnumerable<TItem> values)
        {
            var items = values.ToList();
            return With(document =>
            {
                var list = (IList?)Members.Read(document, field);
                if (list == null)
                {
                    list = new List<TItem>();
                    Members.Assign(document, field, list);
                }

                foreach (var item in items) list.Add(item);
            });
        }
    }

    public sealed class UpdateDefinitionBuilder<TDocument>
    {
        private static readonly UpdateDefinition<TDocument> None = new(Array.Empty<Action<object>>());

        public UpdateDefinition<TDocument> Set<TField>(Expression<Func<TDocument, TField>> field, TField value) => None.Set(field, value);

        public UpdateDefinition<TDocument> PushEach<TItem>(Expression<Func<TDocument, IEnumerable<TItem>>> field, IEnumerable<TItem> values) =>
            None.PushEach(field, values);
    }

    /// <summary>The keys of an index, rendered to element paths through the document's serializer.</summary>
    public sealed class IndexKeysDefinition<TDocument>
    {
        private readonly IReadOnlyList<(Func<IBsonSerializer, string> Path, int Direction)> _keys;

        internal IndexKeysDefinition(IReadOnlyList<(Func<IBsonSerializer, string> Path, int Direction)> keys)
        {
            _keys = keys;
        }

        internal IReadOnlyList<(string Path, int Direction)> Render(IBsonSerializer serializer) =>
            _keys.Select(key => (key.Path(serializer), key.Direction)).ToList();

        internal IndexKeysDefinition<TDocument> With(Func<IBsonSerializer, string> path, int direction) =>
            new(_keys.Append((path, direction)).ToList());

        public IndexKeysDefinition<TDocument> Ascending(Expression<Func<TDocument, object>> field) => With(Members.ElementPath(field), 1);

        public IndexKeysDefinition<TDocument> Descending(Expression<Func<TDocument, object>> field) => With(Members.ElementPath(field), -1);
    }

    public sealed class IndexKeysDefinitionBuilder<TDocument>
    {
        private static readonly IndexKeysDefinition<TDocument> None = new(Array.Empty<(Func<IBsonSerializer, string>, int)>());

        public IndexKeysDefinition<TDocument> Ascending(string field) => None.With(_ => field, 1);

        public IndexKeysDefinition<TDocument> Descending(string field) => None.With(_ => field, -1);

        public IndexKeysDefinition<TDocument> Ascending(Expression<Func<TDocument, object>> field) => None.Ascending(field);

        public IndexKeysDefinition<TDocument> Descending(Expression<Func<TDocument, object>> field) => None.Descending(field);
    }

    public sealed class CreateIndexModel<TDocument>
    {
        public CreateIndexModel(IndexKeysDefinition<TDocument> keys, CreateIndexOptions? options = null)
        {
            Keys = keys;
            Options = options;
        }

        public IndexKeysDefinition<TDocument> Keys { get; }
        public CreateIndexOptions? Options { get; }
    }

    public class CreateIndexOptions
    {
        public string? Name { get; set; }
        public bool? Sparse { get; set; }
        public bool? Unique { get; set; }
    }

    public class ReplaceOptions
    {
        public bool IsUpsert { get; set; }
    }

    public class AggregateOptions
    {
        public bool? AllowDiskUse { get; set; }
    }

    public class ReplaceOneResult
    {
        public ReplaceOneResult(long matchedCount, long modifiedCount, BsonValue? upsertedId)
        {
            MatchedCount = matchedCount;
            ModifiedCount = modifiedCount;
            UpsertedId = upsertedId;
        }

        public long MatchedCount { get; }
        public long ModifiedCount { get; }
        public BsonValue? UpsertedId { get; }
        public override string ToString() => $"Matched: {MatchedCount}, Modified: {ModifiedCount}, Upserted: {UpsertedId}";
    }

    public class UpdateResult
    {
        public UpdateResult(long matchedCount, long modifiedCount)
        {
            MatchedCount = matchedCount;
            ModifiedCount = modifiedCount;
        }

        public long MatchedCount { get; }
        public long ModifiedCount { get; }
    }

    public class DeleteResult
    {
        public DeleteResult(long deletedCount)
        {
            DeletedCount = deletedCount;
        }

        public long DeletedCount { get; }
    }

    public static class IMongoCollectionExtensions
    {
        public static Task<ReplaceOneResult> ReplaceOneAsync<TDocument>(this IMongoCollection<TDocument> collection,
            Expression<Func<TDocument, bool>> filter, TDocument replacement, ReplaceOptions? options = null,
            CancellationToken cancellationToken = default) =>
            collection.ReplaceOneAsync(new ExpressionFilterDefinition<TDocument>(filter), replacement, options, cancellationToken);

        public static ReplaceOneResult ReplaceOne<TDocument>(this IMongoCollection<TDocument> collection,
            Expression<Func<TDocument, bool>> filter, TDocument replacement, ReplaceOptions? options = null,
            CancellationToken cancellationToken = default) =>
            collection.ReplaceOne(new ExpressionFilterDefinition<TDocument>(filter), replacement, options, cancellationToken);

        public static Task<DeleteResult> DeleteOneAsync<TDocument>(this IMongoCollection<TDocument> collection,
            Expression<Func<TDocument, bool>> filter, CancellationToken cancellationToken = default) =>
            collection.DeleteOneAsync(new ExpressionFilterDefinition<TDocument>(filter), cancellationToken);

        public static Task<DeleteResult> DeleteManyAsync<TDocument>(this IMongoCollection<TDocument> collection,
            Expression<Func<TDocument, bool>> filter, CancellationToken cancellationToken = default) =>
            collection.DeleteManyAsync(new ExpressionFilterDefinition<TDocument>(filter), cancellationToken);

        public static Task<UpdateResult> UpdateManyAsync<TDocument>(this IMongoCollection<TDocument> collection,
            Expression<Func<TDocument, bool>> filter, UpdateDefinition<TDocument> update, CancellationToken cancellationToken = default) =>
            collection.UpdateManyAsync(new ExpressionFilterDefinition<TDocument>(filter), update, cancellationToken);
    }

    /// <summary>Reads and writes the member a field expression names, and renders its element path.</summary>
    internal static class Members
    {
        public static Expression Unconvert(Expression expression)
        {
            while (expression is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } convert) expression = convert.Operand;
            return expression;
        }

        public static bool IsMemberOf(Expression expression, ParameterExpression parameter) =>
            Unconvert(expression) is MemberExpression { Expression: { } owner } && Unconvert(owner) == parameter;

        public static bool Uses(Expression expression, ParameterExpression parameter)
        {
            var finder = new ParameterFinder(parameter);
            finder.Visit(expression);
            return finder.Found;
        }

        private sealed class ParameterFinder : System.Linq.Expressions.ExpressionVisitor
        {
            private readonly ParameterExpression _parameter;
            public ParameterFinder(ParameterExpression parameter) => _parameter = parameter;
            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found |= node == _parameter;
                return node;
            }
        }

        private static IReadOnlyList<MemberInfo> Chain(LambdaExpression field)
        {
            var chain = new List<MemberInfo>();
            var body = field.Body;
            while (body is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } convert) body = convert.Operand;
            while (body is MemberExpression member)
            {
                chain.Insert(0, member.Member);
                body = member.Expression!;
            }

            if (body != field.Parameters[0] || chain.Count == 0)
                throw new NotSupportedException($"The field {field} does not name a member of the document.");
            return chain;
        }

        private static object? Get(object target, MemberInfo member) =>
            member is PropertyInfo property ? property.GetValue(target) : ((FieldInfo)member).GetValue(target);

        public static object? Read(object document, LambdaExpression field) =>
            Chain(field).Aggregate<MemberInfo, object?>(document, (target, member) => target == null ? null : Get(target, member));

        public static void Assign(object document, LambdaExpression field, object? value)
        {
            var chain = Chain(field);
            var target = chain.Take(chain.Count - 1).Aggregate<MemberInfo, object?>(document, (current, member) => Get(current!, member))
                         ?? throw new InvalidOperationException($"The path of {field} holds null.");
            switch (chain[^1])
            {
                case PropertyInfo property:
                    property.SetValue(target, value);
                    break;
                case FieldInfo fieldInfo:
                    fieldInfo.SetValue(target, value);
                    break;
            }
        }

        public static Func<IBsonSerializer, string> ElementPath(LambdaExpression field) => serializer =>
        {
            var names = new List<string>();
            IBsonSerializer? current = serializer;
            foreach (var member in Chain(field))
            {
                if (current is IBsonDocumentSerializer document && document.TryGetMemberSerializationInfo(member.Name, out var info))
                {
                    names.Add(info.ElementName);
                    current = info.Serializer;
                }
                else
                {
                    names.Add(member.Name);
                    current = null;
                }
            }

            return string.Join(".", names);
        };
    }
}
