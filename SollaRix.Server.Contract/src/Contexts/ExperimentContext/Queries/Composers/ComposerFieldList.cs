/*
 * Named, versioned list of ComposerField entries with a ComposerFieldListType; Fields is not
 * initialized and stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;

public class ComposerFieldList
{
    public Guid FieldListId { get; set; }
    public long VersionNumber { get; set; }
    public string Name { get; set; }
    public ComposerFieldListType FieldListType { get; set; }
    public IList<ComposerField> Fields { get; set; }
}
