/*
 * Compiles each transformation's Lua expression into a global function taking the configured
 * fields, then evaluates all transformations on a row of string values, writing each result into
 * that row under the transformation's identifier. Transformations run in array order on one
 * dictionary, so a later formula sees an earlier result whose identifier is also a field. Helper
 * state (first occurrences, sums, previous values) persists in the one Lua state across rows until
 * UpdateVariables rebuilds it.
 */
using System.Globalization;
using SollaRix.Server.Utils.Common.Extensions;
using Microsoft.Extensions.Logging;
using NLua;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Postprocessors;

public class LuaStreamPostprocessor
{
    private readonly LuaStreamPostprocessorTransformation[] _transformations;
    /// <summary>
    /// Fixes the parameter order of every generated function and the argument order in Process.
    /// </summary>
    private readonly string[] _fields;

    private ILogger _logger;

    // ---- Lua scripting ----
    private readonly Lua _script = new Lua(true);

    // Formulas only need arithmetic, string, table and time helpers; host and CLR access is removed.
    private const string EnvironmentInit =
        "luanet = nil\n" +
        "import = nil\n" +
        "os = { time = os.time, clock = os.clock, date = os.date, difftime = os.difftime }\n" +
        "io = nil\n" +
        "debug = nil\n" +
        "package = nil\n" +
        "require = nil\n" +
        "dofile = nil\n" +
        "loadfile = nil\n" +
        "load = nil\n" +
        "loadstring = nil\n";

    public LuaStreamPostprocessor(
        LuaStreamPostprocessorTransformation[] transformations,
        string[] fields,
        LuaStreamPostprocessorOptions options,
        ILogger logger)
    {
        _transformations = transformations;
        _fields = fields;
        _logger = logger;

        // Runs before any formula compiles, so formulas see only the reduced globals.
        _script.DoString(EnvironmentInit, "chunk");

        var varsInit = GenerateLuaVariableTableInit(options.InputVariables, options.OutputVariables);
        _script.DoString(varsInit, "chunk");

        foreach (var transformation in _transformations)
        {
            var functionId = Random.Shared.Next();
            // The formula follows return, so it must be an expression.
            var productScript =
                $"postprocess{functionId} = function({fields.Select(i => i.ToLuaVariableName()).JoinByComma()})\n" +
                $"    return {transformation.LuaCode}\n" +
                $"end";
            _logger.LogDebug("Creating post processing function {Function}", productScript);

            try
            {
                _script.DoString(productScript, "chunk");
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to create post processing function {Function}", productScript);
                // 0/0 is NaN in Lua, so an uncompilable formula yields "NaN" on every row without
                // raising and without counting errors.
                var failedProductScript =
                    $"postprocess{functionId} = function({fields.Select(i => i.ToLuaVariableName()).JoinByComma()})\n" +
                    $"    return 0/0\n" +
                    $"end";
                _script.DoString(failedProductScript, "chunk");
            }

            transformation.LuaFunction = (_script[$"postprocess{functionId}"] as LuaFunction) ??
                                            throw new NullReferenceException("function not found");
        }
    }

    /// <summary>
    /// Rebuilds __iv and __ov and also resets __fv, __acc and __prev, so first occurrences, sums
    /// and previous values start over.
    /// </summary>
    public void UpdateVariables(Dictionary<string, string> inputVars, Dictionary<string, string> outputVars)
    {
        var varsInit = GenerateLuaVariableTableInit(inputVars, outputVars);
        _script.DoString(varsInit, "chunk");
    }

    public void Process(Dictionary<string, string> values)
    {
        foreach (var transformation in _transformations)
        {
            Process(values, transformation);
        }
    }

    private static string GenerateLuaVariableTableInit(Dictionary<string, string> inputVars, Dictionary<string, string> outputVars)
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("__iv = {}");
        sb.AppendLine("__ov = {}");

        foreach (var (k, v) in inputVars)
        {
            var key = k;
            // Unparseable values are skipped, so the getters return their default: "2.5" becomes
            // 2.5, while "abc" adds nothing.
            if (double.TryParse(v, NumberStyles.Any, CultureInfo.InvariantCulture, out var lv))
                sb.AppendLine($"__iv[{LuaStringLiteral(key)}] = {lv.ToString(CultureInfo.InvariantCulture)}");
        }
        foreach (var (k, v) in outputVars)
        {
            if (double.TryParse(v, NumberStyles.Any, CultureInfo.InvariantCulture, out var lv))
                sb.AppendLine($"__ov[{LuaStringLiteral(k)}] = {lv.ToString(CultureInfo.InvariantCulture)}");
        }

        sb.AppendLine("function GetInputVariable(n, d) return __iv[n] or d end");
        sb.AppendLine("function GetOutputVariable(n, d) return __ov[n] or d end");
        sb.AppendLine("__fv = {}");
        // v == v is false only for NaN, so the first non-NaN value per name is kept, and d is
        // returned until then.
        sb.AppendLine("function GetFirstOccurrence(v, n, d) if __fv[n] == nil and v == v then __fv[n] = v end return __fv[n] or d end");
        sb.AppendLine("__acc = {}");
        // NaN is ignored: calls with 2, NaN, 3 return 2, 2, 5; a leading NaN returns nil.
        sb.AppendLine("function Accumulate(v, n) if v == v then __acc[n] = (__acc[n] or 0) + v end return __acc[n] end");
        sb.AppendLine("__prev = {}");
        // Returns the value given on the previous call for n (nil the first time) and stores the
        // current one, NaN included.
        sb.AppendLine("function GetPrevious(v, n) local p = __prev[n]; __prev[n] = v; return p end");
        return sb.ToString();
    }

    private static string LuaStringLiteral(string s)
    {
        // Backslashes are escaped before quotes so the backslash added for each quote is not
        // doubled.
        return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }

    private void Process(
        Dictionary<string, string> values,
        LuaStreamPostprocessorTransformation transformation)
    {
        // An empty row gets no result, not even NaN.
        if (!values.Any())
        {
            return;
        }

        try
        {
            // After the 51st consecutive failure the formula is never called again: the counter
            // only resets on success, which this branch prevents.
            if (transformation.ConsecutiveErrors > 50)
            {
                if (!transformation.LoggedConsecutiveErrorOnce)
                {
                    _logger.LogError(
                            "Post processing failed for {Formula} due to too many consecutive errors. "
                            + "Ignoring transformation from now on.",
                            transformation.LuaCode);

                    transformation.LoggedConsecutiveErrorOnce = true;
                }

                values[transformation.Identifier] = "NaN";
                return;
            }

            var valuesAsDouble = _fields
                .Select(f => values.GetValueOrDefault(f).ToDoubleWithDefault(0))
                .OfType<object>()
                .ToArray();


            var result = transformation.LuaFunction.Call(valuesAsDouble);
            // Only the first return value is used; numbers use invariant culture, nil becomes an
            // empty string, anything else its ToString.
            values[transformation.Identifier] = ((object[])result)[0] switch
            {
                double o => o.ToString(CultureInfo.InvariantCulture),
                long o => o.ToString(CultureInfo.InvariantCulture),
                int o => o.ToString(CultureInfo.InvariantCulture),
                null => "",
                _ => (((object[])result)[0]).ToString()
            };

            transformation.ConsecutiveErrors = 0;
        }
        catch (Exception e)
        {
            // Only the first exception per transformation is logged; later failures are only
            // counted.
            if (!transformation.LoggedErrorOnce)
            {
                _logger.LogError(e, "Failed in post processing for {Formula}", transformation.LuaCode);
                transformation.LoggedErrorOnce = true;
            }

            transformation.ConsecutiveErrors++;

            values[transformation.Identifier] = "NaN";
        }
    }
}
