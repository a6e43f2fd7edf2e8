/*
 * Exposes two database maintenance endpoints: one reports the size of every table and one starts a
 * full vacuum. Table sizes are read through a read transaction taken from the factory, which is
 * committed before the name/size pairs are projected into the response. The vacuum endpoint first
 * runs a disk-space check on a no-transaction scope and only then starts the vacuum in the
 * background, so the request returns long before the work ends. Any exception in either path
 * becomes a 400 carrying a failed result DTO.
 */
using SollaRix.Server.Domain.Systems.Databases;
using SollaRix.Server.Infrastructure.Postgresql;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Server.Database;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Controllers;

[ApiController]
[Route("api/")]
public class DatabaseMaintenanceController : ControllerBase
{
    private readonly ITransactionFactory _transactionFactory;
    private readonly ILogger<DatabaseMaintenanceController> _logger;
    private readonly IDatabaseMaintenanceHelper _databaseMaintenanceService;

    // ReSharper disable once ContextualLoggerProblem
    public DatabaseMaintenanceController(ITransactionFactory transactionFactory, ILogger<DatabaseMaintenanceController> logger, IDatabaseMaintenanceHelper databaseMaintenanceService)
    {
        _transactionFactory = transactionFactory;
        _logger = logger;
        _databaseMaintenanceService = databaseMaintenanceService;
    }

    [HttpGet("database/tablesizes")]
    public ActionResult GetTableSized(CancellationToken cancellationToken)
    {
        try
        {
            // The scope is committed only after the sizes have been read, and the read goes
            // through the static helper method rather than the injected service.
            ISharedTransaction scope = _transactionFactory.CreateRead();
            (string tableName, ulong tableSize)[] allTableSizes = DatabaseMaintenanceHelper.GetTableSizes(scope);
            // allTableSizes is already an array, so the Select below only reshapes data that has
            // been loaded and does not query again after the commit.
            scope.Commit();
            return Ok(new
            {
                Data = allTableSizes.Select(i => new
                {
                    TableName = i.tableName,
                    TableSize = i.tableSize
                })
            });
        }
        catch (Exception e)
        {
            // Any failure, whether opening the scope, reading or committing, is reported as 400
            // rather than 500.
            return BadRequest(Result.Fail<object>(e, "Failed handling GetTableSized").ToQueryResultDto<object>());
        }
    }
    
    [HttpPost("database/vacuumfull")]
    public ActionResult ShrinkAsync(CancellationToken cancellationToken)
    {
        try
        {
            ISharedTransaction scope = _transactionFactory.CreateNoTransaction();
            // This check runs before anything is started, so if it throws, the catch returns 400
            // and no vacuum begins.
            _databaseMaintenanceService.CheckDiskSpaceForVacuumFull(scope);
            scope.Commit();
            // The task is handed to DoNotWaitForLongRunning with the logger and a label instead of
            // being awaited, and it gets the factory rather than the committed scope.
            _databaseMaintenanceService.CheckSpaceAndVacuumAsync(_transactionFactory).DoNotWaitForLongRunning(_logger, "Vacuum Full");
            // This 200 only means the vacuum was started. Its outcome is reported through the
            // logger, not through this response.
            return Ok("This action will block the whole application and take a (really) long time.");
        }
        catch (Exception e)
        {
            return BadRequest(Result.Fail<object>(e, "Failed handling ShrinkAsync").ToQueryResultDto<object>());
        }
    }
}
