/*
 * Gives typed read, save, delete and link operations over a REST API by pairing URLs from the
 * injected URL source with calls on the response-handling endpoint, whose responses carry a Data
 * payload. Reads use the v2 resource URL, while single saves and deletes use the v1 one and batch
 * saves use one fixed URL. Attach and Detach build v1 ".asmx" paths by hand from resource names:
 * Attach posts a parent body listing the child, and Detach sends a DELETE to the child path under
 * the parent.
 */
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.Interfaces.Network;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IApiUrls = HelpDesk.Services.Interfaces.Network.IApiUrls;

namespace HelpDesk.Services.Implementation
{
	public class Repository : IRepository
	{
		private readonly IResponseHandlingEndpoint _endpoint;
		private readonly IApiUrls _apiUrls;

		public Repository(IResponseHandlingEndpoint endpoint, IApiUrls apiUrls)
		{
			_endpoint = endpoint;
			_apiUrls = apiUrls;
		}

		public async Task<IList<TEntity>> GetAll<TEntity>(QueryParameters parameters)
		{
			string url = _apiUrls.RestApiV2.ForResource<TEntity>();
			// The v2 response wraps the list in an items container; the null-conditional hands
			// back null rather than throwing when Data is missing.
			var response = await _endpoint.Get<ItemsContainer<System.Collections.Immutable.ImmutableList<TEntity>>>(url, parameters);
			return response.Data?.Items;
		}

		public async Task<TEntity> Save<TEntity>(TEntity entity) where TEntity : IdHolder, new()
		{
			string url = _apiUrls.RestApiV1.ForResource<TEntity>();
			// The whole entity is the body, and the caller gets the server's returned copy, not
			// the object it passed in.
			var response = await _endpoint.Post<TEntity>(url, entity);
			return response.Data;
		}

		public async Task<TEntity> BatchSave<TEntity>(IEnumerable<TEntity> entity) where TEntity : new()
		{
			// The URL is the same for every TEntity, and the reply is read as one TEntity, not a
			// list.
			string url = _apiUrls.BatchSaveUrl;
			var response = await _endpoint.Post<TEntity>(url, entity);
			return response.Data;
		}

		public async Task Delete<TEntity>(TEntity entity) where TEntity : IdHolder
		{
			string url = DeleteApiUrlFor(entity);
			await _endpoint.Delete(url);
		}

		private string DeleteApiUrlFor<TEntity>(TEntity entity) where TEntity : IdHolder
		{
			// A null entity and an entity without an Id both raise ArgumentNullException, so an
			// unsaved entity cannot be deleted.
			if (entity == null || !entity.Id.HasValue) throw new ArgumentNullException(nameof(entity));

			// Fmt fills the "{0}/{1}" pattern: a resource URL "api/v1/x" with Id 5 gives
			// "api/v1/x/5".
			return "{0}/{1}".Fmt(_apiUrls.RestApiV1.ForResource<TEntity>(), entity.Id);
		}

		/// <summary>
		/// With parent 3 and child 7, this posts {Id: 3, &lt;child name&gt;: [{Id: 7}]} to
		/// "api/v1/&lt;parent name&gt;.asmx/3". The response is not returned.
		/// </summary>
		public async Task Attach<TParentEntity, TChildEntity>(
									int parentEntityId,
									int childEntityId) 
									where TParentEntity : IdHolder, new() 
									where TChildEntity : IdHolder, new()
		{
			var parentResourceName = _apiUrls.RestApiV1.GetResourceName<TParentEntity>();
			var childResourceName = _apiUrls.RestApiV1.GetResourceName<TChildEntity>();

			var url = $"api/v1/{parentResourceName}.asmx/{parentEntityId}";

			dynamic parent = new System.Dynamic.ExpandoObject();
			(parent as IDictionary<string, object>)["Id"] = parentEntityId;
			(parent as IDictionary<string, object>)[childResourceName] = new[] {new { Id = childEntityId }};

			await _endpoint.Post<TParentEntity>(url, parent);
		}
		
		/// <summary>
		/// Unlinking deletes the child path under the parent, where
		/// Delete removes the entity itself.
		/// </summary>
		public async Task Detach<TParentEntity, TChildEntity>(
										int parentEntityId, 
										int childEntityId) 
										where TParentEntity : IdHolder, new() 
										where TChildEntity : IdHolder, new()
		{
			var parentResourceName = _apiUrls.RestApiV1.GetResourceName<TParentEntity>();
			var childResourceName = _apiUrls.RestApiV1.GetResourceName<TChildEntity>();

			var url = $"api/v1/{parentResourceName}.asmx/{parentEntityId}/{childResourceName}/{childEntityId}";

			await _endpoint.Delete(url);
		}
	}
}
