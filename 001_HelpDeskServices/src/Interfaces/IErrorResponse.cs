/*
 * Describes error payloads, including a validation form mapping each key to several messages.
 */
using System.Collections.Generic;

namespace HelpDesk.Services.Interfaces
{
	public interface IErrorResponse
	{
		string Message { get; }
		string Details { get; }
	}

	public interface IValidationErrorResponse : IErrorResponse
	{
		IDictionary<string, string[]> Errors { get; }
	}
}
