/*
 * Runs one Lua formula transformation over a data row and checks that its result is stored in the
 * row under the new column name.
 */
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Domain.Scripts.LuaScripts.Postprocessors;

namespace SollaRix.Server.Tests.Domain;

public class LuaStreamPostprocessorTests
{
    [Fact]
    public void A_formula_over_fields_named_with_spaces_and_brackets_adds_its_column()
    {
        // The field "Voltage [V]" is referenced as Voltage__V_, with the space and each bracket
        // turned into an underscore. With offset 0.5 from the options, 1.5 * 2 + 0.5 gives the 3.5
        // checked below.
        var transformation = new LuaStreamPostprocessorTransformation("P", "Voltage__V_ * Current + GetInputVariable(\"offset\", 0)", "W");
        var postprocessor = new LuaStreamPostprocessor(
            [transformation], ["Voltage [V]", "Current"],
            new LuaStreamPostprocessorOptions { InputVariables = new() { ["offset"] = "0.5" } },
            NullLogger.Instance);
        var row = new Dictionary<string, string> { ["Voltage [V]"] = "1.5", ["Current"] = "2" };

        postprocessor.Process(row);

        Assert.Equal(3.5, double.Parse(row["P"], System.Globalization.CultureInfo.InvariantCulture));
    }
}
