/*
 * Turns one row of raw script-file values into a dictionary of values keyed by header field names,
 * and adds a unix timestamp field. When the export has a T column, each T value is placed on a
 * time base. Negative T values and non-negative T values each use their own base, set from the
 * creation time of the first such row. A drop in T resets the non-negative base. These bases and
 * the last T value live in the export state and execution state between calls, so rows must be
 * processed in order.
 */
using NorraVio.Board.Messages;
using NorraVio.Core.Extensions;
using NorraVio.Persistance.Models;
using NorraVio.Scripts.Messages;
using NorraVio.Scripts.State;
using System.Globalization;

namespace NorraVio.Scripts;

/// <summary>
/// Class to handle any script processing to transform data
/// </summary>
public class ExportProcessor
{
    private const string TimestampName = "t_unix";
    private const string TimestampUnit = "s";
    private const string TimestampFieldType = "epoch";

    /// <summary>
    /// Convert from text (raw inputs) to a dictionary of values for use in flowchart scripts
    /// </summary>
    public Dictionary<string, string> ToTargetData(ExportState export, ScriptFileData message, ScriptExecutionState state)
    {
        var originalValues = ToOriginalValueDictionary(export, message.Values);

        // Check T
        var unixTimestamp = CalculateUnixTimestamp(message, export, state);
        // This overwrites any input column that is already named t_unix.
        originalValues[TimestampName] = unixTimestamp;

        return originalValues;
    }

    private Dictionary<string, string> ToOriginalValueDictionary(ExportState exportState, string[] values)
    {
        // Zip stops at the shorter sequence, so extra fields or values are dropped; duplicate
        // field names make ToDictionary throw.
        return exportState.Header
            .FieldTypes.Zip(values)
            .ToDictionary(
                i => i.First.Name,
                v => v.Second);
    }

    private string CalculateUnixTimestamp(ScriptFileData message, ExportState export, ScriptExecutionState state)
    {
        if (export.IndexOfT != null)
        {
            var originalT = message.Values[export.IndexOfT.Value].ToDouble();
            if (originalT is not null)
            {
                if (originalT < 0)
                {
                    // New negative value so set time edge
                    state.FirstNegativeTimeMessageOn ??= message.CreatedOn.AddSeconds(-originalT.Value);
                    // The base is the creation time minus T. Example: T=-5 at 100s sets the base
                    // to 105, and a later T=-2 then maps to 103.
                    return (state.FirstNegativeTimeMessageOn.Value.AddSeconds(originalT.Value).ToUnixTimeSecondsWithMilliseconds()).ToString(CultureInfo.InvariantCulture);
                }

                // Detect T reset - if previous non-negative T is greater than current value we have detected a A|B|B|C style reset in the sequence - reset the time=0 timestamp
                if (export.LastT > originalT && export.LastT is not null && originalT is not null)
                {
                    // Example: LastT is 12, then T is 3 at creation time 500. The base becomes
                    // 497, so this row maps to 500.
                    state.FirstPositiveTimeMessageOn = message.CreatedOn.AddSeconds(-originalT.Value);
                }
                state.FirstPositiveTimeMessageOn ??= message.CreatedOn.AddSeconds(-originalT.Value);
                var newUnixTimestamp = (state.FirstPositiveTimeMessageOn.Value.AddSeconds(originalT.Value).ToUnixTimeSecondsWithMilliseconds());

                // Store offset
                export.LastT = originalT;
                // Rows with negative T leave LastT and LastDiffT unchanged.
                export.LastDiffT = newUnixTimestamp - message.CreatedOn.ToUnixTimeSecondsWithMilliseconds();
                return newUnixTimestamp.ToString(CultureInfo.InvariantCulture);
            }
        }

        // Fail over to current time
        return (message.CreatedOn.ToUnixTimeSecondsWithMilliseconds()).ToString(CultureInfo.InvariantCulture);
    }

    #region Translation to target structure with unix timestamp

    public static IList<HeaderFieldType> ToTargetFieldTypes(ScriptFileHeader message)
    {
        return ToTargetFieldTypes(message.FieldListType, message.FileName);
    }

    public static IList<HeaderFieldType> ToTargetFieldTypes(ExportState header)
    {
        return ToTargetFieldTypes(header.Header.FieldTypes, header.FileName);
    }

    public static IList<HeaderFieldType> ToTargetFieldTypes(ScriptExecutionOutput message)
    {
        return ToTargetFieldTypes(message.FieldTypes, message.FileName);
    }

    private static IList<HeaderFieldType> ToTargetFieldTypes(IList<HeaderFieldType> types, string fileName)
    {
        var fieldTypes = new List<HeaderFieldType>(types);
        // This is an exact, case-sensitive match. Only for log.txt does the timestamp field go
        // first; for any other file it goes last.
        if (fileName == "log.txt")
        {
            fieldTypes.Insert(0, new HeaderFieldType() { Name = TimestampName, Unit = TimestampUnit, FieldType = TimestampFieldType });
        }
        else
        {
            fieldTypes.Add(new HeaderFieldType() { Name = TimestampName, Unit = TimestampUnit, FieldType = TimestampFieldType });
        }

        return fieldTypes;
    }

    #endregion Translation to target structure with unix timestamp
}
