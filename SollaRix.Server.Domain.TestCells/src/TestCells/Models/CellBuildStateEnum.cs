using SollaRix.Server.Domain.Common.Enums;

namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

/// <summary>
/// Build state enum.
/// </summary>
/// <remarks>
/// If you change this enum, change also <see cref="TestCellAssemblyStateEnum"/>.
/// </remarks>
public enum CellBuildStateEnum
{
  /// <summary>
  /// Desassembled. Not on test stand.
  /// </summary>
  [EnumTranslation(Culture = "en", Value = nameof(Disassembled))]
  [EnumTranslation(Culture = "sk-SK", Value = "Nezostavená")]
  Disassembled = 0,

  /// <summary>
  /// Build is assembled. On test stand.
  /// </summary>
  [EnumTranslation(Culture = "en", Value = nameof(Assembled))]
  [EnumTranslation(Culture = "sk-SK", Value = "Zostavená")]
  Assembled = 1
}
