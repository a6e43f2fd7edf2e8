/*
 * Plain data for a default script: ids, version, name and description, a custom-script flag, and
 * its field lists.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Script
{
    public class DefaultScript
    {
        public Guid ScriptId { get; set; }

        public Guid GraphColumnId { get; set; }

        public long VersionNumber { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsCustomScript { get; set; }

        public IList<DefaultFieldList> FieldLists { get; set; }
    }
}
