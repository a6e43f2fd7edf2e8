/*
 * Request bodies for writing test cell components: each kind has a create-or-update command
 * carrying its editable fields and a delete command carrying an array of ids. The
 * EntityInformation name ties each pair of commands to its entity. Electrodes, electrolytes and
 * sealing rings share one shape. Insulation sleeves add an electrode reference, the plungers add a
 * material reference, and the lower plunger also has a control height. Materials have only a name
 * and a non-nullable description.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

// Create-or-update and delete commands of the test cell components. A null or empty id creates a
// component; ImageBase64 replaces the component's image.

[EntityInformation(Name = "Electrode")]
public class CreateOrUpdateElectrodeCommand : BaseCommand
{
    public Guid? ElectrodeId { get; set; }

    /// <summary>
    /// Name defaults to an empty string, never null, when the client leaves it out.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    public string? PartNumber { get; set; }

    public string? Description { get; set; }

    public string? ImageBase64 { get; set; }

    public Guid? ComponentImageId { get; set; }
}

[EntityInformation(Name = "Electrode")]
public class DeleteElectrodeCommand : BaseCommand
{
    /// <summary>
    /// One command can delete several electrodes; the default is an empty array, not null.
    /// </summary>
    public Guid[] ElectrodeIds { get; set; } = [];
}

[EntityInformation(Name = "Electrolyte")]
public class CreateOrUpdateElectrolyteCommand : BaseCommand
{
    public Guid? ElectrolyteId { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? PartNumber { get; set; }

    public string? Description { get; set; }

    public string? ImageBase64 { get; set; }

    public Guid? ComponentImageId { get; set; }
}

[EntityInformation(Name = "Electrolyte")]
public class DeleteElectrolyteCommand : BaseCommand
{
    public Guid[] ElectrolyteIds { get; set; } = [];
}

[EntityInformation(Name = "SealingRing")]
public class CreateOrUpdateSealingRingCommand : BaseCommand
{
    public Guid? SealingRingId { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? PartNumber { get; set; }

    public string? Description { get; set; }

    public string? ImageBase64 { get; set; }

    public Guid? ComponentImageId { get; set; }
}

[EntityInformation(Name = "SealingRing")]
public class DeleteSealingRingCommand : BaseCommand
{
    public Guid[] SealingRingIds { get; set; } = [];
}

[EntityInformation(Name = "InsulationSleeve")]
public class CreateOrUpdateInsulationSleeveCommand : BaseCommand
{
    public Guid? InsulationSleeveId { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? PartNumber { get; set; }

    public string? Description { get; set; }

    public string? ImageBase64 { get; set; }

    public Guid? ComponentImageId { get; set; }

    /// <summary>
    /// Refers to an electrode by id and may be null.
    /// </summary>
    public Guid? ElectrodeId { get; set; }
}

[EntityInformation(Name = "InsulationSleeve")]
public class DeleteInsulationSleeveCommand : BaseCommand
{
    public Guid[] InsulationSleeveIds { get; set; } = [];
}

[EntityInformation(Name = "UpperPlunger")]
public class CreateOrUpdateUpperPlungerCommand : BaseCommand
{
    public Guid? UpperPlungerId { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? PartNumber { get; set; }

    public string? Description { get; set; }

    public string? ImageBase64 { get; set; }

    public Guid? ComponentImageId { get; set; }

    /// <summary>
    /// Refers to a material by id, the same kind of id that DeleteMaterialCommand takes; it may be
    /// null.
    /// </summary>
    public Guid? MaterialId { get; set; }
}

[EntityInformation(Name = "UpperPlunger")]
public class DeleteUpperPlungerCommand : BaseCommand
{
    public Guid[] UpperPlungerIds { get; set; } = [];
}

[EntityInformation(Name = "LowerPlunger")]
public class CreateOrUpdateLowerPlungerCommand : BaseCommand
{
    public Guid? LowerPlungerId { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? PartNumber { get; set; }

    public string? Description { get; set; }

    public string? ImageBase64 { get; set; }

    public Guid? ComponentImageId { get; set; }

    public Guid? MaterialId { get; set; }

    /// <summary>
    /// Nullable, so a lower plunger can be saved without a control height.
    /// </summary>
    public int? ControlHeight { get; set; }
}

[EntityInformation(Name = "LowerPlunger")]
public class DeleteLowerPlungerCommand : BaseCommand
{
    public Guid[] LowerPlungerIds { get; set; } = [];
}

[EntityInformation(Name = "Material")]
public class CreateOrUpdateMaterialCommand : BaseCommand
{
    public Guid? MaterialId { get; set; }

    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Unlike the other components, a material's description is not nullable and defaults to an
    /// empty string, and a material has no part number or image.
    /// </summary>
    public string Description { get; set; } = string.Empty;
}

[EntityInformation(Name = "Material")]
public class DeleteMaterialCommand : BaseCommand
{
    public Guid[] MaterialIds { get; set; } = [];
}
