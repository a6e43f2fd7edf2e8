/*
 * Two edit form modes; an unset value defaults to Edit, member zero.
 */
namespace SollaRix.Server.WebUi.Shared.Modals;

public enum ElEditFormMode
{
	Edit,
	Acknowledge,
}
