/*
 * Material id and name pair; Name starts as an empty string rather than null.
 */
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsCompositions;

public class CellsMaterial
{
    public CellsMaterial()
    {
        Name = string.Empty;
    }

    public Guid MaterialId { get; set; }

    public string Name { get; set; }
}
