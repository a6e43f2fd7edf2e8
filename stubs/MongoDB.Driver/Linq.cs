// Stand-in for the MongoDB driver's LINQ provider (no server can be had): a query is LINQ to objects
// over the documents of the collection, read back when the query runs.
using System.Collections;
using System.Linq.Expressions;

namespace MongoDB.Driver.Linq
{
    public interface IMongoQueryable<T> : IQueryable<T>
    {
    }

    public interface IOrderedMongoQueryable<T> : IMongoQueryable<T>, IOrderedQueryable<T>
    {
    }

    /// <summary>
    /// Queries run as LINQ to objects over every document deserialized, so any expression .NET can
    /// evaluate works with .NET semantics, where the driver translates the query for the server and
    /// throws for what it cannot translate.
    /// </summary>
    internal sealed class MongoQueryable<T> : IOrderedMongoQueryable<T>
    {
        private readonly MongoQueryProvider _provider;

        public MongoQueryable(MongoQueryProvider provider, Expression? expression = null)
        {
            _provider = provider;
            Expression = expression ?? Expression.Constant(this);
        }

        public Type ElementType => typeof(T);
        public Expression Expression { get; }
        public IQueryProvider Provider => _provider;

        public IEnumerator<T> GetEnumerator() => _provider.Enumerate<T>(Expression).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Runs a query by putting the documents read at that moment in place of the collection.</summary>
    internal sealed class MongoQueryProvider : IQueryProvider
    {
        private readonly Func<IQueryable> _load;

        public MongoQueryProvider(Func<IQueryable> load)
        {
            _load = load;
        }

        public IQueryable CreateQuery(Expression expression) =>
            (IQueryable)Activator.CreateInstance(typeof(MongoQueryable<>).MakeGenericType(expression.Type.GetGenericArguments()[0]), this, expression)!;

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => new MongoQueryable<TElement>(this, expression);

        public object? Execute(Expression expression) => Execute<object>(expression);

        public TResult Execute<TResult>(Expression expression)
        {
            var documents = _load();
            return documents.Provider.Execute<TResult>(Replace(expression, documents));
        }

        internal IEnumerable<T> Enumerate<T>(Expression expression)
        {
            var documents = _load();
            return documents.Provider.CreateQuery<T>(Replace(expression, documents));
        }

        private Expression Replace(Expression expression, IQueryable documents) => new SourceReplacer(this, documents).Visit(expression);

        private sealed class SourceReplacer : ExpressionVisitor
        {
            private readonly MongoQueryProvider _owner;
            private readonly IQueryable _documents;

            public SourceReplacer(MongoQueryProvider owner, IQueryable documents)
            {
                _owner = owner;
                _documents = documents;
            }

            protected override Expression VisitConstant(ConstantExpression node) =>
                node.Value is IQueryable queryable && queryable.Provider == _owner
                    ? Expression.Constant(_documents, typeof(IQueryable<>).MakeGenericType(_documents.ElementType))
                    : node;
        }
    }

    public static class MongoQueryable
    {
        private static IMongoQueryable<T> Mongo<T>(IQueryable<T> query) => (IMongoQueryable<T>)query;
        private static IOrderedMongoQueryable<T> Ordered<T>(IQueryable<T> query) => (IOrderedMongoQueryable<T>)query;

        public static IMongoQueryable<T> Where<T>(this IMongoQueryable<T> source, Expression<Func<T, bool>> predicate) =>
            Mongo(Queryable.Where(source, predicate));

        public static IMongoQueryable<TResult> Select<T, TResult>(this IMongoQueryable<T> source, Expression<Func<T, TResult>> selector) =>
            Mongo(Queryable.Select(source, selector));

        public static IMongoQueryable<TResult> SelectMany<T, TResult>(this IMongoQueryable<T> source,
            Expression<Func<T, IEnumerable<TResult>>> selector) =>
            Mongo(Queryable.SelectMany(source, selector));

        public static IMongoQueryable<TResult> SelectMany<T, TCollection, TResult>(this IMongoQueryable<T> source,
            Expression<Func<T, IEnumerable<TCollection>>> collectionSelector, Expression<Func<T, TCollection, TResult>> resultSelector) =>
            Mongo(Queryable.SelectMany(source, collectionSelector, resultSelector));

        public static IOrderedMongoQueryable<T> OrderBy<T, TKey>(this IMongoQueryable<T> source, Expression<Func<T, TKey>> keySelector) =>
            Ordered(Queryable.OrderBy(source, keySelector));

        public static IOrderedMongoQueryable<T> OrderByDescending<T, TKey>(this IMongoQueryable<T> source, Expression<Func<T, TKey>> keySelector) =>
            Ordered(Queryable.OrderByDescending(source, keySelector));

        public static IMongoQueryable<T> Take<T>(this IMongoQueryable<T> source, int count) => Mongo(Queryable.Take(source, count));

        /// <summary>
        /// These async methods ignore the cancellation token and return a task that has already
        /// completed, unlike the driver's, which run against the server and observe the token.
        /// </summary>
        public static Task<T> FirstOrDefaultAsync<T>(this IMongoQueryable<T> source, CancellationToken cancellationToken = default) =>
            Task.FromResult(Queryable.FirstOrDefault(source)!);

        public static Task<T> SingleOrDefaultAsync<T>(this IMongoQueryable<T> source, Expression<Func<T, bool>> predicate,
            CancellationToken cancellationToken = default) =>
            Task.FromResult(Queryable.SingleOrDefault(source, predicate)!);

        public static Task<int> CountAsync<T>(this IMongoQueryable<T> source, CancellationToken cancellationToken = default) =>
            Task.FromResult(Queryable.Count(source));

        /// <summary>The results one after another, read when enumerated.</summary>
        public static IEnumerable<T> ToEnumerable<T>(this IMongoQueryable<T> source, CancellationToken cancellationToken = default) =>
            source.AsEnumerable();
    }
}
