/*
 * Wraps a single query result of type T with a map from string keys to sets of Guids. Values
 * convert implicitly into it, and null maps to an empty instance.
 */
using System.Diagnostics.CodeAnalysis;

namespace SollaRix.Server.Utils.Common.CQRS;

public record SingleResult<T> : ISingleResult
{
    private T _result;

    public required T Result { get => _result; set => _result = value; }

    private IDictionary<string, ISet<Guid>> _connected;
    public IDictionary<string, ISet<Guid>> Connected { get => this._connected; set => this._connected = value; }


    #region Constructeurs
    /// <summary>
    /// Record copy constructor, used by with-expressions; the attribute lets it satisfy the
    /// required Result. The copy shares the same Connected dictionary instance.
    /// </summary>
    [SetsRequiredMembers]
    protected SingleResult(SingleResult<T> original)
    {
        _result = original._result;
        _connected = original._connected;
    }

    /// <summary>
    /// Starts each new result with its own empty Connected map.
    /// </summary>
    public SingleResult() : base()
    {
        this._connected = new Dictionary<string, ISet<Guid>>();
    }
    #endregion
    #region OPERATEUR
    public static implicit operator SingleResult<T>(T items)
    {
        // A null value becomes Empty rather than a wrapper around null.
        if (items is null)
        {
            return Empty;
        }

        return new SingleResult<T>
        {
            Result = items
        };
    }
    #endregion

    /// <summary>
    /// Builds a fresh instance on each access, so callers never share one Empty.
    /// </summary>
    public static SingleResult<T> Empty => new SingleResult<T> { Result = default! };

    /// <summary>La donnée de la propriété Result</summary>
    public object ObjectResult => this.Result;
}
