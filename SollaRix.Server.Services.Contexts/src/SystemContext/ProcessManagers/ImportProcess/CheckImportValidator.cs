/*
 * Validates a CheckImport command: its Path must name an existing directory.
 */
using System.IO;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.SystemContext.ProcessManagers.ImportProcess;

public class CheckImport : CommandBase
{
    public string Path { get; set; }
}

public class CheckImportValidator : CommandValidator<CheckImport>
{
    public CheckImportValidator()
    {
        // Directory.Exists returns false for null or empty paths, so those fail too.
        RuleFor(item => item.Path).Must(Directory.Exists).BuildWithError();
    }
}
