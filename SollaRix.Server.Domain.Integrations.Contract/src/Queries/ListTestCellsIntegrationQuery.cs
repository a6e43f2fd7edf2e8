/*
 * Lists test cells for the integration API, filtered by a search term and split into pages. Its
 * attributes bind it to the integration-v1-alpha version and name BuildDocumentation as its
 * documentation source. GetIdForModel and CreateSingleQuery together turn a listed item's Id into
 * a single-item GetTestCellIntegrationQuery.
 */
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Integration;
using CQRS_Page = SollaRix.Server.Utils.Common.CQRS.Page;

namespace SollaRix.Server.Domain.Integrations.Contract.Queries
{
    [EntityInformation(Name = "TestCell")]
    [ApiVersion("integration-v1-alpha")]
    [ApiDocumentation(nameof(BuildDocumentation))]
    public record ListTestCellsIntegrationQuery : IListQuery<IntegrationTestCellDto>, ISearchableQuery
    {
        public string SearchTerm { get; set; }

        public CQRS_Page Page { get; set; }

        /// <summary>
        /// Wraps the id in an IdRef, which becomes the Ref of the single-item query.
        /// </summary>
        public IQuery CreateSingleQuery(Guid id) =>
            new GetTestCellIntegrationQuery
            {
                Ref = new IdRef { Value = id }
            };

        public Guid GetIdForModel(IntegrationTestCellDto model) => model.Id;

        private static ApiDocumentationResult BuildDocumentation()
        {
            // The example query uses the shared test cell tag as its search term and the default
            // page.
            var query = 
                new ListTestCellsIntegrationQuery
                {
                    SearchTerm = IntegrationExampleValues.TestCellTag,
                    Page = CQRS_Page.Default
                };
            var description = "Lists all test cells.";

            return new(query, description, "default");
        }
    }
}
