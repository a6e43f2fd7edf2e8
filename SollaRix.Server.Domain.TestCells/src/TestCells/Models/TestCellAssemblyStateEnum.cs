using SollaRix.Server.Domain.Common.Enums;

namespace SollaRix.Server.Domain.TestCells.TestCells.Models;

/// <summary>
/// Test cell and related enums - different behaviour
/// </summary>
/// <remarks>
/// If you change this enum, change also <see cref="CellBuildStateEnum"/>.
/// </remarks>
public enum TestCellAssemblyStateEnum
{
  /// <summary>
  /// Disassembled. Not on test stand
  /// </summary>
  [EnumTranslation(Culture = "en", Value = nameof(Disassembled))]
  [EnumTranslation(Culture = "sk-SK", Value = "Nezostavená")]
  Disassembled = 0,

  /// <summary>
  /// Assembled. On test stand.
  /// </summary>
  [EnumTranslation(Culture = "en", Value = nameof(Assembled))]
  [EnumTranslation(Culture = "sk-SK", Value = "Zostavená")]
  Assembled = 1
}
