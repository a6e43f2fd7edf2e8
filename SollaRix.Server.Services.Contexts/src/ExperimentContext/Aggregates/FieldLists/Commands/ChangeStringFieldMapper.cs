/*
 * Command carrying one string-to-integer pair for the field picked by FieldId. The pair uses the
 * same key and value types as FieldEntity.StringIntegerMapping.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands
{
    [BelongsToAggregateAttribute(typeof(FieldListAggregate))]
    public class ChangeStringFieldMapper : CommandBase, IFieldId
    {
        public Guid FieldId { get; set; }
        public string StringValue { get; set; }
        /// <summary>
        /// Defaults to 0 when not set, so a missing value cannot be told apart from an explicit
        /// zero.
        /// </summary>
        public int IntegerValue { get; set; }
    }
}
