using System.Globalization;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Scripts.ComposerContents.ComposerLuaGenerators;
using SollaRix.Server.WebUi.Domains.Scripts.Composer.Steps.Limits.LimitGroup.Limit;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>Rules of the composer UI that the server's Lua generation relies on.</summary>
public class ScriptUiRulesTests
{
    /// <summary>
    /// Each field the limit editor offers is entered in the unit the editor shows; the generated Lua
    /// must compare against the same quantity in SI units, so a UI unit and the generator's scaling
    /// that drift apart give a wrong limit.
    /// </summary>
    [Fact]
    public void Every_limit_field_the_editor_offers_becomes_a_Lua_comparison_in_SI_units_of_the_unit_shown()
    {
        foreach (var field in LimitConstants.LimitInputFields)
        {
            var factor = field.Unit switch
            {
                "mA" or "mbar" => 1e-3,
                "um" => 1e-6,
                _ => 1.0
            };

            foreach (var (op, symbol) in new[] { (ComposerLimitOperator.GreaterThan, ">"), (ComposerLimitOperator.LessThan, "<") })
            {
                var lua = new ComposerLimit { FieldName = field.Name, Operator = op, Value = 250 }.ToLuaComparison();

                var parts = lua.Split(' ');
                Assert.Equal(symbol, parts[^2]);
                Assert.Equal(250 * factor, double.Parse(parts[^1], CultureInfo.InvariantCulture), 9);
            }
        }
    }
}
