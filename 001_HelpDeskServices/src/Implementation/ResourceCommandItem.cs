/*
 * Carries a typed resource, a correlation Guid and a name as settable properties.
 */
using HelpDesk.Services.Dto;
using System;

namespace HelpDesk.Services.Implementation
{
	public class ResourceCommandItem
	{
		public IHaveResourceType Resource { get; set; }
		public Guid CorrelationId { get; set; }
		public string Name { get; set; }
	}
}
