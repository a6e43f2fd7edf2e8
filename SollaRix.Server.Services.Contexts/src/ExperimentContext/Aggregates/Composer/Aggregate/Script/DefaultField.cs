/*
 * Plain data for one default field: id, name, unit and field type.
 */
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Script
{
    public class DefaultField
    {
        public Guid FieldId { get; set; }

        public string Name { get; set; }

        public string Unit { get; set; }

        public DefaultFieldType FieldType { get; set; }
    }
}
