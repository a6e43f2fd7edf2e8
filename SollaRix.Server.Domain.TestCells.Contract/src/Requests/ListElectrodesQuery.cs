using System;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests
{
      /// <summary>
      /// PageSize falls back to 20 and CurrentPage to 0 when the client leaves them unset.
      /// </summary>
      [EntityInformation(Name="Electrode")]
        public record ListElectrodesQuery : IListQuery<ElectrodeDto>
        {
            //String that represents the search string for the request
            public string SearchString {get; set;}

            //The current page
            public int CurrentPage {get; set;}

            //The page size
            public int PageSize {get; set;} = 20;

            //Creates the single item query for the list query
            public IQuery CreateSingleQuery(Guid id) =>
                new GetElectrodeQuery
                {
                    ElectrodeId = id
                };

            /// <summary>
            /// Accepts every context here and every patch below, so any change counts as relevant.
            /// </summary>
            public bool IsInterestedIn(IQueryContext context) => true;

            //Returns the id for the result dto
            public Guid GetIdForModel(ElectrodeDto model) =>
                model.Id;

            public bool IsInterestedIn(IPatch patch) => true;
        }
}
