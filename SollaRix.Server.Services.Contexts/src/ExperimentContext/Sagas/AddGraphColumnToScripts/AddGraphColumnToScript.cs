/*
 * A command naming the graph column to copy (source) and the id the copy will get (destination),
 * on top of CommandBase's fields.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using MediatR;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddGraphColumnToScripts;

public class AddGraphColumnToScript : CommandBase
{
    public Guid SourceGraphColumnId { get; set; }
    public Guid DestinationGraphColumnId { get; set; }
}
