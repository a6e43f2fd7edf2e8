/*
 * Exposes a settable NewTestCells list of Guids on commands; the whole list reference can be
 * replaced, not just its items.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public interface INewTestCells : ICommand
{
    IList<Guid> NewTestCells { get; set; }
}
