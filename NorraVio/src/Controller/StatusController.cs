/*
 * Exposes GET api/status/device, which awaits the injected status service and returns its result
 * as a 200 response body.
 */
using NorraVio.Device.Messages;
using NorraVio.Status;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace NorraVio.Controller
{
    [PublicAPI]
    [Route("api/status")]
    public class StatusController : Microsoft.AspNetCore.Mvc.Controller
    {
        private readonly IStatusService _statusService;

        public StatusController(IStatusService statusService)
        {
            _statusService = statusService;
        }

        [HttpGet("device")]
        public async Task<IActionResult> GetDeviceStatus()
        {
            // Nothing here catches exceptions from the service; they propagate to the ASP.NET Core
            // pipeline.
            var res = await _statusService.GetStatusAsync().ConfigureAwait(false);

            return Ok(res);
        }
    }
}
