/*
 * A value-type record for one output line, holding its values keyed by name, its line number and a
 * record flag, with helpers that read reserved flag keys from the values.
 */
namespace SollaRix.Server.Domain.Measurements.Contract;

using Utils.Common.CQRS;
using Utils.Common.Extensions;

public record struct ScriptExecutionOutputLineDto(
    Dictionary<string, string> Values,
    long LineNumber,
    bool IsRecord) : IServerDto
{
    /// <summary>
    /// Hashes the key and value sequences instead of the dictionary reference, so lines with the
    /// same contents hash alike.
    /// </summary>
    public override readonly int GetHashCode()
    {
        return HashCode.Combine(
            Values.Keys.SafeSequenceGetHashCode(), Values.Values.SafeSequenceGetHashCode(), 
            LineNumber, IsRecord);
    }

    /// <summary>
    /// A LineNumber of long.MaxValue marks a control line rather than data.
    /// </summary>
    public bool IsControlValue() => LineNumber == long.MaxValue;

    /// <summary>
    /// Returns null when the key is absent, otherwise whatever ToBoolOrNull gives for its text.
    /// </summary>
    public readonly bool? IsLiveData()
    {
        if(Values.TryGetValue("_LiveData", out string? value))
            return value.ToBoolOrNull();
        return null;
    }
    
    public readonly bool? IsDataLoaded()
    {
        if(Values.TryGetValue("_DataLoaded", out string? value))
            return value.ToBoolOrNull();
        return null;
    }
}
