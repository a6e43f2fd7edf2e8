/*
 * Pairs a free-text description with composer script content for export.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Exports;

public record Elc2FileData(string Description, ComposerScriptContent Script);
