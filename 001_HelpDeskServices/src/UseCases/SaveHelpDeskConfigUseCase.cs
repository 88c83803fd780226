/*
 * Merges incoming help desk settings into the stored config and writes the result back. Each save
 * reads the current config from IConfigRepository, has MergeConfigStrategy build a new config with
 * the changes, then saves it either with a null account name or for a named account. The token
 * overload checks access first. UpdateFieldAndSave changes a single InMemoryConfig property,
 * chosen by name through reflection.
 */
using System.Reflection;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.Exceptions;
using RestSharp.Extensions;

namespace HelpDesk.Services.UseCases
{
	[UseCase]
	public class SaveHelpDeskConfigUseCase
	{
		private readonly HasAccessToHelpDeskConfig _hasAccess;
		private readonly IConfigRepository _repository;
		private readonly MergeConfigStrategy _mergeConfigStrategy;

		/// <summary>
		/// Leaves every dependency unset; the save methods need the instances that the other
		/// constructor supplies.
		/// </summary>
		public SaveHelpDeskConfigUseCase()
		{
		}

		public SaveHelpDeskConfigUseCase(HasAccessToHelpDeskConfig hasAccess, IConfigRepository repository,
			MergeConfigStrategy mergeConfigStrategy)
		{
			_hasAccess = hasAccess;
			_repository = repository;
			_mergeConfigStrategy = mergeConfigStrategy;
		}

		/// <summary>
		///     Validate token used for registration and saves the configuration
		/// </summary>
		public void Save(string token, IHelpDeskConfig newConfig)
		{
			if (!_hasAccess.Apply(token))
				throw new ActionForbiddenException("Invalid token");

			Save(newConfig);
		}

		public void Save(IHelpDeskConfig newConfig)
		{
			// Reads and saves use no account name here, unlike the accountName overload below.
			var current = _repository.Get();
			var newConf = _mergeConfigStrategy.GetNewWithChanges(current, newConfig);
			_repository.Save(newConf, null);
		}

		public void Save(IHelpDeskConfig newConfig, string accountName)
		{
			var current = _repository.Get(accountName);
			var newConf = _mergeConfigStrategy.GetNewWithChanges(current, newConfig);
			_repository.Save(newConf, accountName);
		}

		/// <summary>
		///     Reads the repository, change the requested field and save back to the repository
		/// </summary>
		/// <param name="field">Field to be updated</param>
		/// <param name="newValue">value for the field</param>
		public virtual void UpdateFieldAndSave(string field, object newValue)
		{
			// GetProperty returns null when InMemoryConfig has no public property of that name;
			// the result goes to the merge strategy as it is.
			var memberInfo = typeof(InMemoryConfig).GetProperty(field);
			var newConfig = _mergeConfigStrategy.GetNewWithUpdatedField(_repository.Get(), memberInfo, newValue);
			_repository.Save(newConfig, null);
		}
	}
}
