/*
 * Describes one field of an index: a sort direction and an expression that selects the indexed
 * value from a read model.
 */
using System.Linq.Expressions;

namespace SollaRix.Server.Contract.Infrastructure.Queries;

public class IndexField<TReadmodel>
{
    public IndexDirection Direction { get; set; }
    public Expression<Func<TReadmodel, object>> Expression { get; set; }
}
