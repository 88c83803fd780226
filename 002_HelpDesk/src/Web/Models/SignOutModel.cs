/*
 * Carries the end-session URI as a single settable string property.
 */
namespace HelpDesk.Web.Models
{
	public class SignOutModel
	{
		public string EndSessionUri { get; set; }
	}
}
