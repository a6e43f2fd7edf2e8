/*
 * Maps an InsulationSleeve model and the Electrode it may be linked to onto the outward
 * InsulationSleeveDto, copying the sleeve's own fields one to one.
 */
using SollaRix.Server.Domain.TestCells.Components.InsulationSleeves.Models;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Domain.TestCells.Components.Electrodes.Models;

namespace SollaRix.Server.Domain.TestCells.Components.InsulationSleeves.Extensions;

public static class InsulationSleeveExtensions
{
    public static InsulationSleeveDto ToDto(this InsulationSleeve insulationSleeve, Electrode electrode)
    {
        return new InsulationSleeveDto
        {
            Id = insulationSleeve.Id,
            Name = insulationSleeve.Name,
            PartNumber = insulationSleeve.PartNumber,
            Description = insulationSleeve.Description,
            ComponentImageId = insulationSleeve.ComponentImageId,
            IsPreAssembled = insulationSleeve.IsPreAssembled,
            Electrode = electrode == null ? null : new ElectrodeReferenceDto
            {
                ElectrodeId = electrode.Id,
                Name = electrode.Name
            }
        };
    }
}
