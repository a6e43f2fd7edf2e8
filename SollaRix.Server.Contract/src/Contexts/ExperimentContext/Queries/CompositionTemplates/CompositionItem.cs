/*
 * Material reference by id and name, used by CompositionTemplate.
 */
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CompositionTemplates;

public class CompositionItem
{
    public Guid MaterialId { get; set; }
    public string Name { get; set; }
}
