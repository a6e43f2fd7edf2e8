/*
 * Numbers the master data transition targets from 0 to 11: the six material kinds come first,
 * followed by devices, channels, scripts, composer, test cells and cell builds.
 */
namespace SollaRix.Server.Services.Contexts.SystemContext.Sagas.MainWindowTreeView;

public enum MasterDataTransitionEnum
{
    Electrode = 0,
    Electrolyte = 1,
    InsulationSleeve = 2,
    LowerPlunger = 3,
    SealingRing = 4,
    UpperPlunger = 5,
    Devices = 6,
    Channels = 7,
    Scripts = 8,
    Composer = 9,
    TestCells = 10,
    CellBuilds = 11
}
