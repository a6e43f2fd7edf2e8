/*
 * Command that carries a graph's Guid and a name; it holds data only and has no behaviour of its
 * own.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using MediatR;
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.AddGraphToMeasurement;

public class AddGraphToMeasurement
    : CommandBase
{
    public Guid GraphId { get; set; }
    public String Name { get; set; }
}
