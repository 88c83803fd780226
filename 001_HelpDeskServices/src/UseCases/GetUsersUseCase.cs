/*
 * Finds one user by id, or by email or login, skipping users with a delete date and reading a
 * fixed set of profile fields.
 */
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
	public class GetUsersUseCase
	{
		private readonly IRepository _repository;

		public GetUsersUseCase(IRepository repository)
		{
			_repository = repository;
		}

		public virtual async Task<User> GetById(int id)
		{
			var qp = new QueryParameters()
			{
				Select = Query.BuildSelect(_selectFieldNames),
				Where = "(id={0}) and (deleteDate=null)".Fmt(id),
				Take = 1
			};

			// With Take = 1, FirstOrDefault returns null when no user without a delete date has
			// this id.
			var data = await _repository.GetAll<User>(qp);

			return data.FirstOrDefault();
		}
		public async Task<User> GetByLoginOrEmail(string username)
		{
			// The name is placed between single quotes in the filter, so a name containing an
			// apostrophe returns null without any query.
			if (username != null && username.Contains("'"))
			{
				return null;
			}

			// A match on either email or login counts; no order is set, so with several matches
			// the repository decides which one is returned.
			var qp = new QueryParameters()
			{
				Select = Query.BuildSelect(_selectFieldNames),
				Where = "((email='{0}') or (login='{0}')) and (deleteDate=null)".Fmt(username),
				Take = 1
			};

			var data = await _repository.GetAll<User>(qp);

			return data.FirstOrDefault();

		}

		private static readonly List<string> _selectFieldNames = new List<string>
			{
				"Id",
				"FirstName",
				"LastName",
				"FullName",
				"Login",
				"Email",
				"Kind",
				"IsAdministrator"
			};
	}
}
