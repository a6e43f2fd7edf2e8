/*
 * Exposes a nullable AxisEnum, XAxis or YAxis, on commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components;

public interface IAxis : ICommand
{
    AxisEnum? Axis { get; set; }
}
