/*
 * Passes the raw query string of GET api/license to the license server and returns its string
 * response unchanged as the body.
 */
using Microsoft.AspNetCore.Mvc;
using SciChart.Server.Licensing;

namespace SollaRix.Server.Controllers;

[ApiController]
public class LicenseController : ControllerBase
{
    private readonly ILicenseServer _licenseServer;

    public LicenseController(ILicenseServer licenseServer)
    {
        _licenseServer = licenseServer;
    }

    [Route("api/license")]
    [HttpGet]
    public string Validate()
    {
        var response = _licenseServer.ValidateLicense(Request.QueryString);
        return response;
    }
}
