using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga;

/// <summary>
/// A command for creating a composer.
/// </summary>
/// <seealso cref="CommandBase" />
public class CreateComposer : CommandBase, IComposerName, IComposerDescription, ISafetyLimits
{
    /// <summary>
    /// Gets or sets a value indicating whether default step should be created.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [create default step]; otherwise, <c>false</c>.
    /// </value>
    public bool CreateDefaultStep { get; set; } = true;
    public string Description { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Upper voltage limit, read together with SiPrefixMaxLimitV12; null means no value is given.
    /// </summary>
    public decimal? MaxLimitV12 { get; set; }
    /// <summary>
    /// Scale prefix for MaxLimitV12, so the same number can stand for different magnitudes.
    /// </summary>
    public SiPrefixEnum? SiPrefixMaxLimitV12 { get; set; }
    /// <summary>
    /// Lower voltage limit, read together with SiPrefixMinLimitV12.
    /// </summary>
    public decimal? MinLimitV12 { get; set; }
    public SiPrefixEnum? SiPrefixMinLimitV12 { get; set; }
    /// <summary>
    /// Current limit, scaled by SiPrefixLimitI.
    /// </summary>
    public decimal? LimitI { get; set; }
    public SiPrefixEnum? SiPrefixLimitI { get; set; }
    /// <summary>
    /// A plain int that defaults to 0 when not set, unlike the nullable limits above.
    /// </summary>
    public int DelayCount { get; set; }
}
