/*
 * Describes a header field by its name, unit and field type, all three kept as plain strings.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels
{
    public class HeaderFieldType
    {
        public string Name { get; set; }
        public string Unit { get; set; }
        public string FieldType { get; set; }
    }
}
