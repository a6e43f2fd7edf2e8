/*
 * Query context that carries a script execution ID, used to filter subscriptions.
 */
using System;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

public record struct DataViewQueryContext(Guid ScriptExecutionId) : IQueryContext;
