/*
 * Carries one file line's named values for a script execution, with its line number.
 */
using NorraVio.Core.Message;
using NorraVio.Core.Observers;

namespace NorraVio.Scripts.Dtos;

public record NewExportDataDto(
    ScriptExecutionId ScriptExecutionId,
    string FileName,
    long LineNumber,
    Dictionary<string, string> Values,
    bool Record) : IDto;
