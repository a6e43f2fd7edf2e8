/*
 * Converts an Electrode model into an ElectrodeDto by copying its id, name, part number,
 * description and image id unchanged.
 */
namespace SollaRix.Server.Domain.TestCells.Components.Electrodes.Extensions;

using Contract.Dtos;
using Models;

public static class ElectrodeExtensions
{
	public static ElectrodeDto ToDto(this Electrode electrode)
	{
		return new ElectrodeDto
		{
			Id = electrode.Id,
			Name = electrode.Name,
			PartNumber = electrode.PartNumber,
			Description = electrode.Description,
			ComponentImageId = electrode.ComponentImageId,
		};
	}
}
