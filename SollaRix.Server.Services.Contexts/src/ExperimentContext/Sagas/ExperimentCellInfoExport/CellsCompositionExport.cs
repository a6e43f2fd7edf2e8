/*
 * Holds one cell's export row: the experiment, device, channel, cell group and composer ids and
 * names, and the materials, weights and electrolyte volume the cell was built from. It implements
 * IExportDestination through a file name and an optional destination template. Each material slot
 * starts as its own placeholder instance named "Not available" with an empty material id, so an
 * export that never sets a slot still carries a readable value instead of null.
 */
using SollaRix.Server.Contract.Extensions;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellInfoExport
{
    public class CellsCompositionExport: IExportDestination
    {
        public string FileName { get; set; }

        public Uri? DestinationTemplate { get ; set ; }
        public Guid ExperimentId { get; set; }
        public string ExperimentName { get; set; }
        public string ExperimentDescription { get; set; }    
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public string CellTag { get; set; }

        public Guid CellGroupId { get; set; } 

        public string CellGroupName { get; set; }

        public Guid ExperimentCellId { get; set; }

        /// <summary>
        /// Settable only during object initialization, so the build number stays fixed once the
        /// export row exists.
        /// </summary>
        public int BuildNumber { get; init; }

        public string ComposerName { get; set; }

        public Guid ComposerId { get; set; }

        public string ChannelName { get; set; }

        public string DeviceName { get; set; }

        /// <summary>
        /// Property initializers run for each new object, so two exports never share one
        /// placeholder; the "Not available" name in the initializer replaces the empty string the
        /// constructor sets first.
        /// </summary>
        public CellsMaterialExport UpperPlunger { get; set; } = new CellsMaterialExport(){Name = "Not available", MaterialId = Guid.Empty };

        public CellsMaterialExport SealingRing { get; set; } = new CellsMaterialExport() { Name = "Not available", MaterialId = Guid.Empty };

        public CellsMaterialExport LowerPlunger { get; set; } = new CellsMaterialExport() { Name = "Not available", MaterialId = Guid.Empty };

        public CellsMaterialExport Electrode1 { get; set; } = new CellsMaterialExport() { Name = "Not available", MaterialId = Guid.Empty };

        public decimal ElectrolyteVolume { get; set; }

        public CellsMaterialExport Electrode2 { get; set; } = new CellsMaterialExport() { Name = "Not available", MaterialId = Guid.Empty }; 
        public CellsMaterialExport InsulationSleeve { get; set; } = new CellsMaterialExport() { Name = "Not available", MaterialId = Guid.Empty };

        public decimal Electrode1Weight { get; set; }

        public decimal Electrode2Weight { get; set; }
        public CellsMaterialExport Electrolyte { get; set; } = new CellsMaterialExport() { Name = "Not available", MaterialId = Guid.Empty };

    }

    public class CellsMaterialExport
    {
        /// <summary>
        /// Name starts as an empty string rather than null for materials created without an object
        /// initializer.
        /// </summary>
        public CellsMaterialExport()
        {
            Name = String.Empty;
        }
        public Guid MaterialId { get; set; }
        public string Name { get; set; }

    }
}
