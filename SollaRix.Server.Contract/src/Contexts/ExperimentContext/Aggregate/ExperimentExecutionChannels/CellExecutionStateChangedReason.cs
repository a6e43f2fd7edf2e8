namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

/// <summary>
/// Not string-serialized, so the position of each reason is its stored number.
/// </summary>
public enum CellExecutionStateChangedReason
{
	/// <summary>
	/// Beendigung des Messpunktes oder des letzten Skriptschrittes
	/// </summary>
	Normal,

	/// <summary>
	/// Ein Fehler während des Skriptablaufes, Übergang nach Error.
	/// </summary>
	Error,

	/// <summary>
	/// Der Anwender hat einen Abbruch ausgelöst, z.B. Taster, Untermenü
	/// </summary>
	User,

	/// <summary>
	/// Die Zelle wurde aus euiner Messung/Zellbelegung entfernt
	/// </summary>
	CellRemoval,

	/// <summary>
	/// Der Kanal wurde aus einer Messung/Transferierung entfernt.
	/// </summary>
	ChannelRemoval
}
