/*
 * Works out a test cell's schematic setup by checking, in order, for a liftoff cell type, an
 * explicit setup option field, and finally the order of the electrode fields.
 */
using System;
using System.Linq;

using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Domain.Measurements.Contract;

public static class DynamicFieldExtensions
{
    #region Methods

    public static SchematicTestCellSetup GetSchematicTestCellSetup(this ScriptExecutionTestCellReferenceDto testCell)
    {
        if (testCell.PatCellType == TestCellPatCellType.Liftoff)
        {
            return SchematicTestCellSetup.Bulk;
        }

        IDynamicField[] allFields = testCell.Composition.Fields;
        var testCellSetupField = allFields.OfType<OptionDynamicField>().FirstOrDefault(i => i.Definition.Key == "SchematicTestCellSetup");
        // The option's key must parse as an enum name; a missing field or unparsable key falls
        // back to electrode order.
        if (testCellSetupField != null && Enum.TryParse(testCellSetupField.Value?.Key ?? "", out SchematicTestCellSetup result))
        {
            return result;
        }

        int e1Index = allFields.FindIndexOf(i => i.Definition.Key == "Electrode1");
        int e2Index = allFields.FindIndexOf(i => i.Definition.Key == "Electrode2");
        // E12 when Electrode1 comes before Electrode2 in the field list.
        return e1Index < e2Index ? SchematicTestCellSetup.E12 : SchematicTestCellSetup.E21;
    }

    #endregion
}
