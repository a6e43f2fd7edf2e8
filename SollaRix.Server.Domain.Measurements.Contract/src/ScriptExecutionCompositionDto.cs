/*
 * Wraps a script execution's dynamic fields and offers typed electrode lookups by definition key.
 * ElectrodeR prefers an electrode value carried by an InsulationSleeve field and otherwise falls
 * back to a field keyed ElectrodeR.
 */
using System.Linq;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;

namespace SollaRix.Server.Domain.Measurements.Contract
{
    public record ScriptExecutionCompositionDto
    {
        #region Constructor

        public ScriptExecutionCompositionDto(IDynamicField[] Fields)
        {
            this.Fields = Fields;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Lista campurilor dinamice
        /// </summary>
        public IDynamicField[] Fields
        {
            get; init;
        }

        /// <summary>
        /// Keys compare ordinally and case-sensitively; if the first match is not an
        /// ElectrodeDynamicField, as yields null even when a later field with that key would fit.
        /// </summary>
        public ElectrodeDynamicField? Electrode1 => Fields.FirstOrDefault(i => i.Definition.Key == "Electrode1") as ElectrodeDynamicField;
        public ElectrodeDynamicField? Electrode2 => Fields.FirstOrDefault(i => i.Definition.Key == "Electrode2") as ElectrodeDynamicField;        
        public ElectrodeDynamicField? ElectrodeR 
        {
            get
            {
                var insulationSleeveDynamicField = Fields.FirstOrDefault(i => i.Definition.Key == "InsulationSleeve") as InsulationSleeveDynamicField;
                // Each read builds a new ElectrodeDynamicField from the sleeve's own definition,
                // so its key is InsulationSleeve, not ElectrodeR.
                if (insulationSleeveDynamicField?.ElectrodeValue is not null)
                    return new ElectrodeDynamicField(insulationSleeveDynamicField.Definition, insulationSleeveDynamicField.ElectrodeValue, true);

                return Fields.FirstOrDefault(i => i.Definition.Key == "ElectrodeR") as ElectrodeDynamicField;

            }
        }
        #endregion
        #region Methods

        public void Deconstruct(out IDynamicField[] Fields)
        {
            Fields = this.Fields;
        }

        #endregion
    }
}
