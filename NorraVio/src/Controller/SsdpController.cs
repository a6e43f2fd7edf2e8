/*
 * Serves the SSDP description document at GET api/ssdp, the Location each published root device
 * announces. It picks the root device whose presentation host contains the request's host name,
 * falls back to the first device, and answers 204 No Content while discovery has published
 * nothing.
 */
using NorraVio.Controller.Collections;
using NorraVio.Device;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Mvc;
using Rssdp;
using System.Linq;
using System.Threading.Tasks;

namespace NorraVio.Controller
{
    [PublicAPI]
    [Route("api/ssdp")]
    public class SsdpController : Microsoft.AspNetCore.Mvc.Controller
    {
        private readonly ControllerActor _controllerState;
        private readonly IDiscovery _discovery;

        public SsdpController(ControllerActor controllerState, IDiscovery discovery)
        {
            _controllerState = controllerState;
            _discovery = discovery;
        }

        [HttpGet]
        public Task<IActionResult> GetInformation()
        {
            // Host matching is a substring test and not an equality check.
            if(_discovery.RootDevices.Any())
                return Task.FromResult((IActionResult)Ok((_discovery.RootDevices.FirstOrDefault(i=>i.PresentationUrl.Host.Contains(Request.Host.Host))
                                                          ?? _discovery.RootDevices.First())
                                .ToDescriptionDocument()));
            
            return Task.FromResult((IActionResult)NoContent());
        }
    }
}
