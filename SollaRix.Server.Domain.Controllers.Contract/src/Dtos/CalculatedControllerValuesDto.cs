namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

/// <summary>
/// Data object representing calculated values for a controller
/// </summary>
public record CalculatedControllerValuesDto
{
    /// <summary>
    /// Number of channels that are being occupied by cells
    /// </summary>
    public int NumberOfOccupiedChannels { get; init; }
    
    /// <summary>
    /// Number of channels in total that are associated with the controller
    /// </summary>
    public int NumberOfChannelsTotal { get; init; }
    
    /// <summary>
    /// Number of channels that are being test by associated with the controller
    /// </summary>
    public int NumberOfChannelsTesting { get; init; }
    
    /// <summary>
    /// Indicator whether at least on channel acts as a temperation controller
    /// </summary>
    public bool IsTemperatureControlled { get; init; }
    
    /// <summary>
    /// Indicator whether an update of the associated controller is available
    /// </summary>
    public bool UpdatePossible { get; init; }
    
    /// <summary>
    /// Indicator if a renewal of trust of the associated config bundles is necessary
    /// </summary>
    public bool RenewTrustNecessary { get; init; }
}
