/*
 * Describes one experiment data field by its id, name, unit and FieldType, plus a
 * string-to-integer mapping; the constructor only assigns its arguments to the properties.
 */
using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions
{
    public class ExperimentField
    {
        public ExperimentField(Guid fieldId, string name, string unit, FieldType fieldType, Dictionary<string, int> mapping)
        {
            FieldId = fieldId;
            Name = name;
            Unit = unit;
            FieldType = fieldType;
            // The caller's dictionary is stored by reference, so later changes the caller makes to
            // it also show here.
            StringIntegerMapping = mapping;
        }

        public Guid FieldId { get; set; }
        public string Name { get; set; }

        public string Unit { get; set; }

        public FieldType FieldType { get; set; }

        public Dictionary<string, int> StringIntegerMapping { get; set; }
    }
}
