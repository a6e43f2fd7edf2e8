/*
 * Builds an option field that offers three fixed electrode arrangements, each keyed by the
 * ToString text of a SchematicTestCellSetup value and given a display label, along with the
 * caller's selected value and read-only flag.
 */
namespace SollaRix.Server.Domain.Common.Contract.DynamicFields
{
    public static class IndirectlyConnectedTestCellSetupOptionDynamicFieldHelper
    {
        public const string Key = "SchematicTestCellSetup";

        public static OptionDynamicField Create(
            DynamicFieldDefinition definition,
            OptionDynamicFieldOption value,
            bool isReadOnly)
        {
            // The option list is built anew on each call, so every field gets its own list, while
            // value is passed through as given.
            return new OptionDynamicField(
                definition,
                [
                    new OptionDynamicFieldOption(SchematicTestCellSetup.SideBySide.ToString(),
                        "Electrodes: 1 beside 2"),
                    new OptionDynamicFieldOption(SchematicTestCellSetup.OneTwo.ToString(),
                        "Electrodes: 1 over 2"),
                    new OptionDynamicFieldOption(SchematicTestCellSetup.TwoOne.ToString(),
                        "Electrodes: 2 over 1"),
                ],
                value,
                isReadOnly);
        }
    }
}
