/*
 * Material entry of a cell build with a settable id and name.
 */
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.CellBuilds
{
    public interface ICellBuildCellsMaterial
    {
        Guid MaterialId { get; set; }
        string Name { get; set; }
    }
}
