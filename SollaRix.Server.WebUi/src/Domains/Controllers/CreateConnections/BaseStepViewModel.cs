/*
 * Default wizard step: the button reads Next, advancing is always allowed, and back, next and
 * cancel all show; subclasses override these.
 */
namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections
{
	public class BaseStepViewModel
	{
		public virtual string GetNextName()
		{
			return "Next";
		}

		public virtual bool CanClickNext()
		{
			return true;
		}

		public virtual bool HasBackButton()
		{
			return true;
		}

		public virtual bool HasNextButton()
		{
			return true;
		}

		public virtual bool HasCancelButton()
		{
			return true;
		}
	}
}
