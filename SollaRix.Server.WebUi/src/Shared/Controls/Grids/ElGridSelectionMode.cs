/*
 * Three grid selection modes; an unset value defaults to NoRadioButtonSingleSelect, member zero.
 */
namespace SollaRix.Server.WebUi.Shared.Controls.Grids;

public enum ElGridSelectionMode
{
	NoRadioButtonSingleSelect,
	SingleSelect,
	MultiSelect,
}
