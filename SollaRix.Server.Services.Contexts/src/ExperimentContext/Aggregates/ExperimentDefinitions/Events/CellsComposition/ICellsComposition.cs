/*
 * Event shape carrying a MaterialId, a Name and a CellGroupId; through ICellGroupId it is also an
 * aggregate event.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition;

public interface ICellsComposition : ICellGroupId
{
    Guid MaterialId { get; set; }
    string Name { get; set; }
    Guid CellGroupId { get; set; }
}
