/*
 * Publishes the device description document that Rssdp generates from the injected root device, at
 * GET api/ssdp.
 */
using Microsoft.AspNetCore.Mvc;
using Rssdp;
using System.Threading.Tasks;

namespace SollaRix.Server.Controllers.SystemContext
{
    [Route("api/ssdp")]
    public class SsdpController : ControllerBase
    {
        private readonly SsdpRootDevice _device;

        public SsdpController(SsdpRootDevice device)
        {
          _device = device;
        }


        [HttpGet]
        public Task<IActionResult> GetInformation()
        {
            // This controller has no Produces attribute, so the returned string is not forced into
            // JSON like the other controllers' results.
            return Task.FromResult<IActionResult>(Ok(_device.ToDescriptionDocument()));
        }
    }
}
