/*
 * Looks up a single requester by id or by email, reading only the fields in _selectFieldNames and
 * excluding records with a deleteDate set. Each lookup asks the repository for at most one record
 * and returns null when none matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
	public class GetRequestersUseCase
	{
		/// <summary>
		/// This field list is shared by both lookups, and Query.BuildSelect turns it into their
		/// Select string.
		/// </summary>
		private static readonly List<string> _selectFieldNames = new List<string>()
		{
			"Id",
			"FirstName",
			"LastName",
			"FullName",
			"Login",
			"Email",
			"Kind",
		};

		private readonly IRepository _repository;

		public GetRequestersUseCase(IRepository repository)
		{
			_repository = repository;
		}

		public virtual async Task<Requester> GetById(int requesterId)
		{		
			var queryParameters = new QueryParameters
			{
				Select = Query.BuildSelect(_selectFieldNames),
                Where = "(id={0}) and (deleteDate=null)".Fmt(requesterId),
				Take = 1
			};

			var requesters = await _repository.GetAll<Requester>(queryParameters);

			return requesters.FirstOrDefault();
		}

        public async Task<Requester> GetByEmail(string email)
		{
			// A single quote in the email would end the quoted literal in the where clause, so
			// such input returns null without running a query.
			if (email != null && email.Contains("'"))
				return null;

			var queryParameters = new QueryParameters
			{
				Select = Query.BuildSelect(_selectFieldNames),
				Where = "(email='{0}') and (deleteDate=null)".Fmt(email),
				Take = 1
			};

			var requesters = await _repository.GetAll<Requester>(queryParameters);

			return requesters.FirstOrDefault();
		}
	}
}
