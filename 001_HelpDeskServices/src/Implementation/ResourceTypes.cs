/*
 * Four lowercase resource type names, held as static readonly fields, not constants.
 */
namespace HelpDesk.Services.Implementation
{
	public static class ResourceTypes
	{
		public static readonly string Request = "request";
		public static readonly string Requester = "requester";
		public static readonly string Company = "company";
		public static readonly string Project = "project";
	}
}
