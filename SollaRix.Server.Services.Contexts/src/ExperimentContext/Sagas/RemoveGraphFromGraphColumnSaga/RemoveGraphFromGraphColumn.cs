/*
 * A command naming a graph to remove; the saga reads the inherited AggregateId as the graph
 * column.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.RemoveGraphFromGraphColumnSaga;

public class RemoveGraphFromGraphColumn : CommandBase
{
    public Guid ExperimentId { get; set; }
    public Guid GraphId { get; set; }
}
