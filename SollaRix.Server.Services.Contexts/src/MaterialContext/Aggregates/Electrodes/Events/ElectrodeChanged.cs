/*
 * Event recording an electrode's new matchcode, description and Base64 picture, mirroring the
 * fields of ChangeElectrode.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Events;

using SollaRix.Server.Contract.Infrastructure;

public class ElectrodeChanged : EventBase
{
    public string Matchcode { get; set; }
    
    public string? Description { get; set; }
    
    public string? Base64Picture { get; set; }
}
