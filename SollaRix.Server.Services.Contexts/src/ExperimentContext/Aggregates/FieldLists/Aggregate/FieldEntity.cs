/*
 * Holds one field's in-memory state: an identifier fixed at construction, plus a settable name,
 * unit, type and string-to-integer mapping.
 */
using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate
{
    public class FieldEntity
    {
        /// <summary>
        /// Starts empty rather than null. String keys compare case-sensitively under the default
        /// comparer.
        /// </summary>
        public Dictionary<string, int> StringIntegerMapping { get; set; } = new Dictionary<string, int>();
        public FieldEntity(Guid fieldId) 
        {
            FieldId = fieldId;
        }
        
        public Guid FieldId { get; }
        public string Name { get; set; }
        public string Unit { get; set; }
        public FieldType Type { get; set; }
    }
}
