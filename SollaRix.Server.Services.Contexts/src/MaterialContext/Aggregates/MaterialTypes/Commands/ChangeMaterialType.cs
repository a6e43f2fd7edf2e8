/*
 * Command carrying the new Name, ShortName and IsReuseable for an existing material type;
 * MaterialTypeAggregate copies each into a MaterialTypeChanged event.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Commands
{
    /// <summary>
    /// Flag is false here, as on DeleteMaterialType, while CreateMaterialType passes true.
    /// </summary>
    [BelongsToAggregate(typeof(MaterialTypeAggregate), false)]
    public class ChangeMaterialType : CommandBase, IChangeMaterialType
    {
        #region properties

        public string Name { get; set; }

        public string ShortName { get; set; }

        public bool IsReuseable { get; set; }
        #endregion
    }
}
