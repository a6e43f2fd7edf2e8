/*
 * Describes one script field by id, name, unit and script field type. The constructor stores each
 * argument unchanged, and nothing is validated.
 */
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script
{
    public class ScriptField
    {
        public ScriptField(Guid fieldId, string name, string unit, ScriptFieldType fieldType)
        {
            FieldId = fieldId;
            Name = name;
            Unit = unit;
            FieldType = fieldType;
        }
        public Guid FieldId { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        public ScriptFieldType FieldType { get; set; }
    }

}
