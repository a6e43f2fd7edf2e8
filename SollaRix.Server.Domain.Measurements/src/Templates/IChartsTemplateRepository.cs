/*
 * Declares a charts template repository that extends the default repository with an asynchronous
 * lookup by name inside a shared transaction.
 */
using SollaRix.Server.Domain.Measurements.Templates.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Measurements.Templates;

public interface IChartsTemplateRepository : IDefaultRepository<ChartsTemplate> {
    /// <summary>
    /// These fixed names for the single-cell and multi-cell default templates are strings that can
    /// be passed to LoadByNameAsync.
    /// </summary>
    public const string DefaultSingleCellChartTemplateName = "Default";
    public const string DefaultMultiCellChartTemplateName = "Multi Cell Default";

    Task<ChartsTemplate> LoadByNameAsync(
        string name,
        SharedTransaction transaction
    );
}
