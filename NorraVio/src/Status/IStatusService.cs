/*
 * Contract that asynchronously returns the controller's complete status as a DTO.
 */
using NorraVio.Device;
using NorraVio.Device.Messages.Messages;

namespace NorraVio.Status;

public interface IStatusService
{
    Task<CompleteControllerDto> GetStatusAsync();
}
