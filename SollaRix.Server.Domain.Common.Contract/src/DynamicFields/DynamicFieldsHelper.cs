using System.Collections.Generic;
using System.Linq;

namespace SollaRix.Server.Domain.Common.Contract.DynamicFields
{
    public static class DynamicFieldsHelper
    {
        /// <summary>
        /// Gets the build name from dynamic fields collection
        /// </summary>
        /// <param name="fields">Array of dynamic fields</param>
        /// <returns>Build name or null if not found</returns>
        public static string? GetBuildName(this IDynamicField[] fields)
        {
            // Only the first field keyed "CellBuildName" counts; a match that is not a string
            // field also yields null.
            var buildNameField = fields.FirstOrDefault(f => f.Definition.Key == "CellBuildName");
            return buildNameField is StringDynamicField stringField ? stringField.Value : null;
        }

        /// <summary>
        /// Adds Lua variables from dynamic fields to a dictionary
        /// </summary>
        /// <param name="vars">Dictionary to add variables to</param>
        /// <param name="fields">Array of dynamic fields</param>
        public static void AddLuaVariablesFromFields(Dictionary<string, string> vars, IDynamicField[] fields)
        {
            var list = fields.ToList();
            // Works on a copy, so the caller's array is never changed; each missing weight
            // variable gets a field worth 1.
            AddDefaultWeightIfNeeded(list, "m1");
            AddDefaultWeightIfNeeded(list, "m2");
            AddDefaultWeightIfNeeded(list, "mR");

            // Fields with a blank variable name are skipped; a later field with the same name
            // overwrites an earlier one.
            foreach (var item in list.OfType<DoubleDynamicField>().Where(i => !string.IsNullOrWhiteSpace(i.Definition.LuaVariableName)))
            {
                // Invariant culture keeps "." as the decimal mark; at most nine decimals, so 0.5
                // gives "0.5" and 1 gives "1".
                vars[item.Definition.LuaVariableName] = item.Value.ToString("#0.#########", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private static void AddDefaultWeightIfNeeded(List<IDynamicField> list, string luaVariableName)
        {
            // A field with the matching variable name blocks the default even if it is not a
            // double field, and so may add no assignment.
            if (list.All(m => m.Definition.LuaVariableName != luaVariableName))
            {
                list.Add(new DoubleDynamicField(new DynamicFieldDefinition(string.Empty, string.Empty, string.Empty, string.Empty, 0, luaVariableName), 1, true));
            }
        }

        /// <summary>
        /// Generates Lua variable assignments from dictionary
        /// </summary>
        /// <param name="variables">Dictionary of variables</param>
        /// <returns>String with Lua variable assignments</returns>
        public static string GenerateLuaVariableAssignments(Dictionary<string, string> variables)
        {
            if (!variables.Any())
            {
                return string.Empty;
            }

            // Lines follow dictionary enumeration order and carry no trailing newline.
            return string.Join("\n", variables.Select(kvp => $"{kvp.Key} = {kvp.Value}"));
        }
    }
}
