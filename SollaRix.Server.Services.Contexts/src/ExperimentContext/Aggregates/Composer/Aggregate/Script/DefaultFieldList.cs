/*
 * Plain data for a named, versioned list of default fields with a list type.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Script
{
    public class DefaultFieldList
    {
        public Guid FieldListId { get; set; }

        public long VersionNumber { get; set; }

        public string Name { get; set; }

        public IList<DefaultField> Fields { get; set; }

        public DefaultfieldListType FieldListType { get; set; }
    }
}
