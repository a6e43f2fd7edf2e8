/*
 * Carries one numbered line of string values for a named export file of a script execution, with a
 * Record flag.
 */
using System.Collections.Generic;
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts.Commands;

namespace NorraVio.Device.Messages.Scripts;

public record struct NewExportDataDto(
    ScriptExecutionId ScriptExecutionId,
    string FileName,
    long LineNumber,
    Dictionary<string, string> Values,
    bool Record) : IDto;
