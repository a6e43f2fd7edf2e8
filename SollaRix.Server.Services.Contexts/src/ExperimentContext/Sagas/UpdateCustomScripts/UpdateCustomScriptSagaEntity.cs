/*
 * Holds one pending custom script update between the saga's command and its finished event, keyed
 * by the inherited response id, which the saga fills with the command's correlation id.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts;

public class UpdateCustomScriptSagaEntity : ResponseBase
{
    public UpdateCustomScriptSagaEntity(Guid responseId, long versionNumber, Guid experimentId, Guid cellGroupId, Guid composerId, ushort[] customScriptBody, string customScriptHash) : base(responseId, versionNumber) {
        ExperimentId = experimentId;
        CellGroupId = cellGroupId;
        ComposerId = composerId;
        CustomScriptBody = customScriptBody;
        CustomScriptHash = customScriptHash;
    }   

    public Guid ExperimentId { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid ComposerId { get; set; }
    /// <summary>
    /// The body array reference is stored as given; the array is not copied.
    /// </summary>
    public ushort[] CustomScriptBody { get; set; }
    public string CustomScriptHash { get; set; }
}
