/*
 * Forwards internal API requests to an actor. The query type is looked up by its name, the request
 * text is deserialized into that type, and the resulting object is asked of the maintenance actor,
 * which is the only target handled. GET returns the actor's reply as JSON, while POST discards the
 * reply and reports either success or a 500 failure result.
 */
using NorraVio.Core.Actors.TypeFinder;
using NorraVio.Core.Extensions;
using NorraVio.Core.Message;
using NorraVio.Core.Results;
using NorraVio.Core.Serialization;
using NorraVio.Maintenance;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace NorraVio.Controller;

[Route("api/internal/actor")]
public class InternalActorController : Microsoft.AspNetCore.Mvc.Controller
{
    private MaintenanceActor _maintenanceActor;
    private ILogger<InternalActorController> _logger;

    public InternalActorController(MaintenanceActor maintenanceActor, ILogger<InternalActorController> logger)
    {
        _maintenanceActor = maintenanceActor;
        _logger = logger;
    }

    [HttpGet("message/{actor}")]
    public async Task<IActionResult> Get(ServerMessageTarget actor, string type, string request)
    {
        // Both lookups throw rather than pass null on. Nothing in Get catches these exceptions, so
        // they leave the action unhandled.
        var typeParam = QueryTypeFinder.GetQueryTypeByName(type) ?? throw new Exception("Could not find type " + type);
        var queryObj = request.Deserialize(typeParam) ?? throw new Exception($"Could not deserialize to type {type} from '{request.SubstringToMax(40)}...'");
        if (actor == ServerMessageTarget.Maintenance)
        {
            var result = await _maintenanceActor.AskAsync(queryObj).ConfigureAwait(false);
            return Json(result);
        }

        throw new NotSupportedException($"Actor {actor} is not supported");
    }

    [HttpPost("message/{actor}")]
    public async Task<IActionResult> Post(ServerMessageTarget actor, string type, [FromBody]string request)
    {
        // Every failure is logged and answered with status 500 and a failed Result instead of
        // propagating. This covers an unknown type, a payload that cannot be deserialized and an
        // unsupported target.
        try {
            var typeParam = QueryTypeFinder.GetQueryTypeByName(type) ?? throw new Exception("Could not find type " + type);
            var queryObj = request.Deserialize(typeParam) ?? throw new Exception($"Could not deserialize to type {type} from '{request.SubstringToMax(40)}...'");
            if (actor == ServerMessageTarget.Maintenance)
            {
                await _maintenanceActor.AskAsync(queryObj).ConfigureAwait(false);
                // The actor's reply is not returned; only completion is reported, as Ok(true).
                return Json(Result.Ok(true));
            }
            throw new NotSupportedException($"Actor {actor} is not supported");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "An exception occured while processing an actor ask request");
            return StatusCode(500, Result.Fail<bool>(e, "Failing handling request " + type));
        }
    }
}
