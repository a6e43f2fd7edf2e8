/*
 * Response carrying a count that implements IResponse directly instead of deriving from
 * ResponseBase, so it has no version number.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;

public class NumberOfStepInitializedEvents : IResponse
{
    public int Count { get; set; }
    public Guid ResponseId { get; set; }
    public bool IsSuccessful { get; set; }
}
