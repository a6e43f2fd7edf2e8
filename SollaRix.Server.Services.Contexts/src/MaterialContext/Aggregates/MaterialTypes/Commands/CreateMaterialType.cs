/*
 * Command with the initial Name, ShortName and IsReuseable; the aggregate constructor validates it
 * and copies each value into MaterialTypeCreated.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Commands
{
    /// <summary>
    /// The only material-type command whose BelongsToAggregate flag is true.
    /// </summary>
    [BelongsToAggregate(typeof(MaterialTypeAggregate), true)]
    public class CreateMaterialType : CommandBase, IChangeMaterialType
    {
        #region properties
        
        public string Name { get; set; }

        public string ShortName { get; set; }

        public bool IsReuseable { get; set; }
        #endregion
    }
}
