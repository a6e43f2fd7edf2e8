/*
 * Pairs an export definition with the string id of its script.
 */
using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Scripts;

public record struct NewExportDto(
    string ScriptId,
    ExportDto Export) : IDto;
