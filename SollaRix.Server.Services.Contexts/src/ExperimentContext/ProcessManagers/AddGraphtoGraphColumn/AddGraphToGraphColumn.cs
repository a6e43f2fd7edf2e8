/*
 * Command data naming an experiment plus a source and a destination graph, all as Guids; it holds
 * no validation or behaviour itself.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.AddGraphtoGraphColumn;

public class AddGraphToGraphColumn : CommandBase
{
    public Guid ExperimentId { get; set; }
    public Guid SourceGraphId { get; set; }
    public Guid DestinationGraphId { get; set; }
}
