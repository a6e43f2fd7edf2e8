using System.Text.Json.Serialization;

namespace SollaRix.Server.Domain.Common.Contract.DynamicFields;

/// <summary>
/// One field of a test cell composition. Key identifies the field, Group "Cell" marks per-cell
/// values, "Group" values shared by a cell group.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
[JsonDerivedType(typeof(StringDynamicField), "string")]
[JsonDerivedType(typeof(DoubleDynamicField), "double")]
[JsonDerivedType(typeof(OptionDynamicField), "option")]
[JsonDerivedType(typeof(ElectrodeDynamicField), "electrode")]
[JsonDerivedType(typeof(ElectrolyteDynamicField), "electrolyte")]
[JsonDerivedType(typeof(SealingRingDynamicField), "sealingRing")]
[JsonDerivedType(typeof(UpperPlungerDynamicField), "upperPlunger")]
[JsonDerivedType(typeof(LowerPlungerDynamicField), "lowerPlunger")]
[JsonDerivedType(typeof(InsulationSleeveDynamicField), "insulationSleeve")]
public interface IDynamicField
{
    DynamicFieldDefinition Definition { get; }

    bool IsReadOnly { get; }

    /// <summary>
    /// Takes the value of a field of the same kind; a field of another kind leaves this one as it is.
    /// </summary>
    void CopyValueFrom(IDynamicField source);

    bool IsSameValue(IDynamicField other);
}

public record DynamicFieldDefinition(
    string Key,
    string Name,
    string Group,
    string Unit,
    int Position,
    string? LuaVariableName = null,
    DynamicFieldStyle? Style = null);

public record DynamicFieldStyle(string? Color, bool IsBold);

/// <summary>
/// Reference to a master data component (electrode, electrolyte, sealing ring, …) by id and name.
/// </summary>
public record ComponentReferenceDynamicField(Guid ComponentId, string ComponentName);

public abstract record DynamicField<T>(DynamicFieldDefinition Definition, T Value, bool IsReadOnly) : IDynamicField
{
    public T Value { get; set; } = Value;

    public virtual void CopyValueFrom(IDynamicField source)
    {
        if (source is DynamicField<T> same)
        {
            Value = same.Value;
        }
    }

    public virtual bool IsSameValue(IDynamicField other) =>
        other is DynamicField<T> same && EqualityComparer<T>.Default.Equals(Value, same.Value);
}

public record StringDynamicField(DynamicFieldDefinition Definition, string? Value, bool IsReadOnly)
    : DynamicField<string?>(Definition, Value, IsReadOnly);

public record DoubleDynamicField(DynamicFieldDefinition Definition, double Value, bool IsReadOnly)
    : DynamicField<double>(Definition, Value, IsReadOnly);

public record OptionDynamicFieldOption(string Key, string Value);

public record OptionDynamicField(DynamicFieldDefinition Definition, OptionDynamicFieldOption[] Options, OptionDynamicFieldOption? Value, bool IsReadOnly)
    : DynamicField<OptionDynamicFieldOption?>(Definition, Value, IsReadOnly);

public record ElectrodeDynamicField(DynamicFieldDefinition Definition, ComponentReferenceDynamicField? Value, bool IsReadOnly)
    : DynamicField<ComponentReferenceDynamicField?>(Definition, Value, IsReadOnly);

public record ElectrolyteDynamicField(DynamicFieldDefinition Definition, ComponentReferenceDynamicField? Value, bool IsReadOnly)
    : DynamicField<ComponentReferenceDynamicField?>(Definition, Value, IsReadOnly);

public record SealingRingDynamicField(DynamicFieldDefinition Definition, ComponentReferenceDynamicField? Value, bool IsReadOnly)
    : DynamicField<ComponentReferenceDynamicField?>(Definition, Value, IsReadOnly);

public record UpperPlungerDynamicField(DynamicFieldDefinition Definition, ComponentReferenceDynamicField? Value, bool IsReadOnly)
    : DynamicField<ComponentReferenceDynamicField?>(Definition, Value, IsReadOnly);

public record LowerPlungerDynamicField(DynamicFieldDefinition Definition, ComponentReferenceDynamicField? Value, bool IsReadOnly)
    : DynamicField<ComponentReferenceDynamicField?>(Definition, Value, IsReadOnly);

/// <summary>
/// A sleeve carries the sleeve itself and the reference electrode built into it.
/// </summary>
public record InsulationSleeveDynamicField(
    DynamicFieldDefinition Definition,
    ComponentReferenceDynamicField? SleeveValue,
    ComponentReferenceDynamicField? ElectrodeValue,
    bool IsReadOnly) : IDynamicField
{
    public ComponentReferenceDynamicField? SleeveValue { get; set; } = SleeveValue;

    public ComponentReferenceDynamicField? ElectrodeValue { get; set; } = ElectrodeValue;

    public void CopyValueFrom(IDynamicField source)
    {
        if (source is InsulationSleeveDynamicField sleeve)
        {
            SleeveValue = sleeve.SleeveValue;
            ElectrodeValue = sleeve.ElectrodeValue;
        }
    }

    public bool IsSameValue(IDynamicField other) =>
        other is InsulationSleeveDynamicField sleeve && sleeve.SleeveValue == SleeveValue && sleeve.ElectrodeValue == ElectrodeValue;
}

/// <summary>
/// Placement of the electrodes in a cell that is not connected directly. Option keys are these
/// names; the second names are aliases used by measurements and screens.
/// </summary>
public enum SchematicTestCellSetup
{
    SideBySide,
    OneTwo,
    TwoOne,
    Bulk = SideBySide,
    SideToSide = SideBySide,
    SideByside = SideBySide,
    E12 = OneTwo,
    Normal = OneTwo,
    E21 = TwoOne,
}
