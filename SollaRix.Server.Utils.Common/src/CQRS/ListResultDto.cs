/*
 * Holds a list of query results in which each value is wrapped in an item that records connected
 * identifiers grouped by key. Arrays of raw values or of items convert implicitly into a result
 * whose total is the array length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SollaRix.Server.Utils.Common.CQRS
{
    public record ListResult<T>() : IListResult
    {
        private long? _totalCount;
        public long? TotalCount { get => _totalCount; set => _totalCount = value; }
        public IEnumerable GetItems() => ResultItems;

        /// <summary>
        /// Items is a view over ResultItems. Reading it unwraps each Result into a new array.
        /// Initializing it wraps the values in fresh items with empty Connected maps and replaces
        /// ResultItems.
        /// </summary>
        public T[] Items
        {
            get => ResultItems.Select(r => r.Result).ToArray();
            init => ResultItems = value.Select(i => new ListResultItem<T>() { Result = i }).ToArray();
        }

        private readonly ListResultItem<T>[] _resultItems = [];
        public ListResultItem<T>[] ResultItems { get => _resultItems; init => _resultItems = value; }

        /// <summary>
        /// Converting a three-element array sets TotalCount to 3. Results built any other way keep
        /// TotalCount null unless it is assigned.
        /// </summary>
        public static implicit operator ListResult<T>(ListResultItem<T>[] items) => new ListResult<T>() { ResultItems = items, TotalCount = items.Length };

        public static implicit operator ListResult<T>(T[] items) => new ListResult<T>() { Items = items, TotalCount = items.Length };
    }
    public record ListResultItem<T> : IListResultItem
    {
        private T _result;
        private IDictionary<string, ISet<Guid>> _connected = new Dictionary<string, ISet<Guid>>();
        public required T Result { get => _result; set => _result = value; }
        public IDictionary<string, ISet<Guid>> Connected { get => _connected; set => _connected = value; }

        public static implicit operator ListResultItem<T>(T items) => new ListResultItem<T>() { Result = items };

        /// <summary>
        /// Exposes Result as an object for non-generic callers.
        /// </summary>
        public object ObjectResult => this.Result;
    }
}
