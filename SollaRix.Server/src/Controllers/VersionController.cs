/*
 * Returns the version of the executing assembly as a VersionDto. The result is wrapped in a
 * completed task because no work is awaited.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Systems.Contract.Versions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Controllers;

[ApiController]
[Route("[controller]")]
public class VersionController : ControllerBase
{
    private readonly ILogger<VersionController> _logger;

    public VersionController(ILogger<VersionController> logger)
    {
        _logger = logger;
    }
    
    [HttpGet]
    public Task<IActionResult> GetVersionAsync()
    {
        try
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "0.0.0.0";
            return Task.FromResult<IActionResult>(Ok(new VersionDto(version)));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error reading version from assembly");
            // Errors are logged with their detail, but the client receives only a generic 500
            // message.
            return Task.FromResult<IActionResult>(StatusCode(500, "Internal server error"));
        }
    }
}
