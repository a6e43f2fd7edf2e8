/*
 * Checks the dynamic-field helpers for test cells. These cover electrode weights turned into Lua
 * variables, the build name read from the fields, the schematic setup options, and comparing and
 * copying electrode values.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;

namespace SollaRix.Server.Tests.Domain;

public class TestCellCompositionTests
{
    /// <summary>
    /// Every definition uses the key for both of its first two arguments, together with "Cell", "g"
    /// and 0; the optional lua argument gives the Lua variable name.
    /// </summary>
    private static DynamicFieldDefinition Definition(string key, string? lua = null) => new(key, key, "Cell", "g", 0, lua);

    [Fact]
    public void Electrode_weights_become_lua_variables_and_missing_ones_default_to_one()
    {
        var vars = new Dictionary<string, string>();
        IDynamicField[] fields =
        [
            new DoubleDynamicField(Definition("Weight1", "m1"), 0.5, false),
            new StringDynamicField(Definition("CellBuildName"), "Build A", false),
        ];

        DynamicFieldsHelper.AddLuaVariablesFromFields(vars, fields);

        // Only Weight1 carries a Lua name, m1, with value 0.5. m2 and mR still appear with "1"
        // although no field supplies them, and the string field adds nothing.
        Assert.Equal(new Dictionary<string, string> { ["m1"] = "0.5", ["m2"] = "1", ["mR"] = "1" }, vars);
        Assert.Equal("Build A", fields.GetBuildName());
        // Assignments are joined with "\n" in the order m1, m2, mR, with no trailing newline.
        Assert.Equal("m1 = 0.5\nm2 = 1\nmR = 1", DynamicFieldsHelper.GenerateLuaVariableAssignments(vars));
    }

    [Fact]
    public void Setup_option_keys_name_the_schematic_setup_and_values_compare_by_content()
    {
        var field = IndirectlyConnectedTestCellSetupOptionDynamicFieldHelper.Create(Definition("SchematicTestCellSetup"), null!, false);

        // Every option key parses as a SchematicTestCellSetup value, and the keys give three
        // distinct values.
        Assert.Equal(3, field.Options.Select(o => Enum.Parse<SchematicTestCellSetup>(o.Key)).Distinct().Count());

        var copy = new ElectrodeDynamicField(Definition("Electrode1"), null, false);
        var source = new ElectrodeDynamicField(Definition("Electrode1"), new ComponentReferenceDynamicField(Guid.NewGuid(), "LFP"), false);
        Assert.False(copy.IsSameValue(source));
        copy.CopyValueFrom(source);
        Assert.True(copy.IsSameValue(source));
        // Copying from a string field leaves the electrode value as it was, so the component name
        // stays "LFP".
        copy.CopyValueFrom(new StringDynamicField(Definition("Electrode1"), "other", false));
        Assert.Equal("LFP", copy.Value!.ComponentName);
    }
}
