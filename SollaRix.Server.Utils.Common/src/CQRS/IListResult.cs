/*
 * Exposes a list result's items untyped, with an optional total count.
 */
using System.Collections;

namespace SollaRix.Server.Utils.Common.CQRS;

public interface IListResult
{
    long? TotalCount { get; }

    IEnumerable GetItems();
}
