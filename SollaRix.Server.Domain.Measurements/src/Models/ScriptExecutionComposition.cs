using SollaRix.Server.Domain.Common.Contract.DynamicFields;

namespace SollaRix.Server.Domain.Measurements.Models;

/// <summary>
/// Состав динамического объекта, собираемого из профиля, измерительных каналов и активированных модификаторов
/// </summary>
public record ScriptExecutionComposition(IDynamicField[] Fields);
