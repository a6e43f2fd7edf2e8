/*
 * Exposes a single cell tag string. Compare ITags, which holds a tags string.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

public interface ICellTag : ICommand
{
    string CellTag { get; set; }
}
