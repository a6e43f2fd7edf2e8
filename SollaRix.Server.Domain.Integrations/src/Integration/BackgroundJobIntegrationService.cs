/*
 * Serves integration queries for background jobs by running the Systems domain's list and get
 * queries as child queries. Their results are then mapped to integration DTOs through the mapping
 * extensions.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;
using SollaRix.Server.Utils.Common.CQRS;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Integrations.Integration
{
    public class BackgroundJobIntegrationService : IBackgroundJobIntegrationService,
        IQueryHandler<Contract.Queries.ListBackgroundJobsIntegrationQuery, ListResult<Contract.Dtos.IntegrationBackgroundJobDto>>,
        IQueryHandler<Contract.Queries.GetBackgroundJobIntegrationQuery, SingleResult<Contract.Dtos.IntegrationBackgroundJobDto>>
    {
        private readonly ICommandExecutor _executor;

        public BackgroundJobIntegrationService(ICommandExecutor executor)
        {
            _executor = executor;
        }

        public async Task<ListResult<Contract.Dtos.IntegrationBackgroundJobDto>> HandleAsync(QueryContext<Contract.Queries.ListBackgroundJobsIntegrationQuery> context)
        {
            // A ListBackgroundJobs with default property values is sent; nothing from the
            // integration query is passed along.
            var tasks = await _executor.ExecuteChildQueryAsync<ListBackgroundJobs, ListResult<BackgroundJobDto>>(new ListBackgroundJobs(), context).ConfigureAwait(false);

            // TotalCount is copied from the child result rather than counted from the mapped
            // items, so it carries whatever total the Systems query reports.
            return new ListResult<Contract.Dtos.IntegrationBackgroundJobDto>
            {
                Items = tasks.Items.Select(t => t.ToIntegrationResponse()).ToArray(),
                TotalCount = tasks.TotalCount
            };
        }

        public async Task<SingleResult<Contract.Dtos.IntegrationBackgroundJobDto>> HandleAsync(QueryContext<Contract.Queries.GetBackgroundJobIntegrationQuery> context)
        {
            var task = await _executor.ExecuteChildQueryAsync<GetBackgroundJob, SingleResult<BackgroundJobDto>>(new GetBackgroundJob
            {
                BackgroundJobId = context.Query.BackgroundJobId
            }, context).ConfigureAwait(false);

            // A job that isn't found comes back with a null Result and is reported as the empty
            // single result rather than as an error.
            if (task.Result is null)
                return SingleResult<Contract.Dtos.IntegrationBackgroundJobDto>.Empty;

            // The found job is mapped through the extension method and wrapped, so its result and
            // log lines are converted here as well.
            return task.Result.ToIntegrationResponse().ToSingleResult();
        }
    }
}
