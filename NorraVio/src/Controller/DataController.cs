/*
 * Exposes HTTP endpoints under api/data: one reports the status of every script, one downloads a
 * stored file for one attempt of a script execution, and one starts database cleanup in the
 * background. Each endpoint hands the request to a single injected service, so the controller
 * keeps no state of its own.
 */
using NorraVio.Core.Extensions;
using NorraVio.Core.Message;
using NorraVio.Core.Serialization;
using NorraVio.Scripts;
using NorraVio.Scripts.Data;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.Text;

namespace NorraVio.Controller
{
    [Route("api/data")]
    public class DataController : Microsoft.AspNetCore.Mvc.Controller
    {
        private readonly IScriptActorManager _scriptActor;
        private readonly IDataRepository _dataRepository;
        private readonly ILogger<DataController> _logger;

        public DataController(IScriptActorManager scriptActor, ILogger<DataController> logger, IDataRepository dataRepository)
        {
            _scriptActor = scriptActor;
            _logger = logger;
            _dataRepository = dataRepository;
        }

        [HttpGet]
        public async Task<IActionResult> GetScripts()
        {
            var ret = await _scriptActor.GetStatusFromAllAsync().ConfigureAwait(false);
            return Ok(ret);
        }

        [HttpGet("download/{scriptExecutionId}/{attempt}/{fileName}")]
        public IActionResult GetFile(Guid scriptExecutionId, int attempt, string fileName)
        {
            // The Guid and attempt number together form one ScriptExecutionId, so different
            // attempts of the same execution address different files.
            var file = _dataRepository.GetFile(new ScriptExecutionId(scriptExecutionId, attempt), fileName);
            // The body is the file's Serialize() output as UTF-8 bytes and is always labelled
            // application/json; the route's fileName is reused as the download name.
            return File(Encoding.UTF8.GetBytes(file.Serialize()), "application/json", fileName);
        }

        [HttpPost("clean-and-shrink")]
        public Task<IActionResult> ShrinkDatabase()
        {
            // FreeDiskSpace runs on the thread pool and is not awaited, so the response is sent
            // before cleanup finishes and the caller never learns how it ended.
            Task.Run(() =>
            {
                _dataRepository.FreeDiskSpace();
            }).DoNotWait(_logger, "Clean and shrink database");

            // Nothing is awaited here, so the result is wrapped with Task.FromResult.
            return Task.FromResult((IActionResult)Ok("Started shrinking database"));
        }
    }
}
