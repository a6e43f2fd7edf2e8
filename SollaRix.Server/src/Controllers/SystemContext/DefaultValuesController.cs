/*
 * Returns every DefaultValue that the injected read-model reader yields, as a JSON list at GET
 * api/DefaultValues.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.Controllers.SystemContext
{
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class DefaultValuesController : ControllerBase
    {
        private readonly IReadModelReader<DefaultValue> _reader;

        public DefaultValuesController(IReadModelReader<DefaultValue> reader)
        {
            _reader = reader;
        }

        [HttpGet]
        [ProducesResponseType(200, Type = typeof(IList<DefaultValue>))]
        public Task<IActionResult> Get()
        {
            // ToList enumerates the reader inside the action, so the read completes before the
            // result is built. The work is synchronous, and Task.FromResult only fits the async
            // signature.
            var defaultValues = _reader.Get().ToList();

            return Task.FromResult(ToActionResult(defaultValues));

        }
    }
}
