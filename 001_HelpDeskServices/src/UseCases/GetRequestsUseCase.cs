/*
 * Reads help desk requests through the repository and prepares each one for display. Get builds
 * the query from a field list extended by the current-user vote selector, a where clause passed
 * through the my-requests filter and then the permissions filter, and paging values. After
 * loading, each request that carries custom values has its custom fields ranked, filtered for its
 * project's process and sorted, and each request has its attachment URLs rewritten. GetById adds
 * detail-only fields and reuses Get, so the same filtering and post-processing apply.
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
	public class GetRequestsUseCase {
		private readonly IRepository _repository;
		private readonly ApplyRequestsPermissionsUseCase _permissions;
		private readonly ApplyMyRequestsFilterUseCase _myRequestsFilter;
		private readonly ApplyCustomFieldsFilterUseCase _customFieldsFilter;
		private readonly ApplyCurrentUserVoteSelectorUseCase _applyCurrentUserVoteSelectorUseCase;
		private readonly ApplyAttachmentsUrlReplaceUseCase _applyAttachmentsUrlReplaceUseCase;
		private readonly GetCustomFieldsDefinitionsUseCase _getCustomFieldsDefinitionsUseCase;

	    public GetRequestsUseCase(IRepository repository, ApplyRequestsPermissionsUseCase permissions, ApplyMyRequestsFilterUseCase myRequestsFilter, ApplyCustomFieldsFilterUseCase customFieldsFilter, ApplyCurrentUserVoteSelectorUseCase applyCurrentUserVoteSelectorUseCase, ApplyAttachmentsUrlReplaceUseCase applyAttachmentsUrlReplaceUseCase, GetCustomFieldsDefinitionsUseCase getCustomFieldsDefinitionsUseCase) {
	        _repository = repository;
	        _permissions = permissions;
	        _myRequestsFilter = myRequestsFilter;
	        _customFieldsFilter = customFieldsFilter;
		    _applyCurrentUserVoteSelectorUseCase = applyCurrentUserVoteSelectorUseCase;
	        _applyAttachmentsUrlReplaceUseCase = applyAttachmentsUrlReplaceUseCase;
	        _getCustomFieldsDefinitionsUseCase = getCustomFieldsDefinitionsUseCase;
	    }

	    /// <summary>
	    /// Fields read for every request. EntityState also gets a computed IsWip flag, true only
	    /// when the state is neither initial, planned nor final. Project is nested with its process
	    /// id because Get reads item.Project.Id and item.Project.Process.Id when custom values are
	    /// present.
	    /// </summary>
	    private static readonly List<string> _selectFieldNames = new List<string>
	        {
                //base
                "Id",
                "Name",
	            "Description",
	            "IsPrivate",
	            Query.Projection("EntityState", new []
	            {
	                "Id",
	                "Name",
	                "NumericPriority",
	                "IsInitial",
	                "IsFinal",
	                "IsPlanned"
	            }, new []
	            {
	                Query.Field("IsWip", "(EntityState.IsInitial=false and EntityState.IsPlanned=false and EntityState.IsFinal=false)")
	            }),
	            "CreateDate",
	            Query.Projection("Owner", new []
	            {
	                "Id",
	                "FullName",
	                "Email"
	            }),
                Query.Projection("RequestType", new []
                {
                    "Id",
                    "Name",
	                "Icon"
	            }),
	            Query.Field("VotesCount", "Requesters.Count()"),
	            Query.Field("CommentsCount", "Comments.Count()"),
                Query.Field("Project", Query.BuildSelect(new[]
                {
                    Query.Path("Project", "Id"),
	                Query.Field("Process", Query.BuildSelect(new []
	                {
	                    Query.Field("Id", Query.Path("Project", "Process", "Id"))
	                }))
	            }))
	        };

	    /// <summary>
	    /// Extra fields used only by GetById: priority id, related slave entities with their state
	    /// read both as an assignable and as a project, attachments, and CustomValues, which
	    /// enables the custom field handling in Get.
	    /// </summary>
	    private static readonly List<string> _detailedViewFieldNames = new List<string>
	    {
	        Query.Projection("Priority", new [] { "Id" }),
	        Query.Field("SlaveRelations", "SlaveRelations.Select({0})").Fmt(Query.BuildSelect(new []
	        {
	            Query.Path("slave", "Id"),
	            Query.Path("slave", "Name"),
	            Query.Field("Type", Query.Path("slave", "entityType", "name")),
	            Query.Projection("AssignableState", "slave.As<Assignable>.EntityState", new []
	            {
	                "Id",
	                "Name",
	                "NumericPriority",
	                "IsInitial",
	                "IsFinal",
	                "IsPlanned"
	            }),
	            Query.Projection("ProjectState", "slave.As<Project>.EntityState", new []
	            {
	                "Id",
	                "Name",
	                "NumericPriority",
	                "IsInitial",
	                "IsFinal",
	                "IsPlanned"
	            }),
	            Query.Field("Release", "slave.As<Assignable>.Release")
	        })),
	        Query.Field("Attachments", "Attachments.Select({0})".Fmt(Query.BuildSelect(new []
	        {
	            "Id",
	            "Name",
	            "Uri",
	            "ThumbnailUri"
	        }))),
	        "CustomValues"
	    };

        /// <summary>
        /// A caller-supplied select replaces the default field list entirely, including the fields
        /// added by the vote selector.
        /// </summary>
        public async Task<IList<Request>> Get(string where = null, string orderBy = null, int? skip = null, int? take = null, string select = null)
	    {
            var fields = _applyCurrentUserVoteSelectorUseCase.Apply(_selectFieldNames);
            // The caller's where clause goes through the my-requests filter first, and the
            // permissions filter is applied to that result.
            QueryParameters qp = new QueryParameters
            {
                Select = select ?? Query.BuildSelect(fields),
                Where = _permissions.Apply(_myRequestsFilter.Apply(where)),
	            OrderBy = orderBy,
	            Skip = skip,
	            Take = take
	        };
	        var data = await _repository.GetAll<Request>(qp);
            foreach (var item in data)
	        {
	            // The default field list does not include CustomValues, so this block only has
	            // data to work on when the select asks for it, as GetById's does.
	            if (item.CustomValues != null)
	            {
	                // Definitions are fetched once per request, so a page of N requests with
	                // custom values makes N lookups.
	                var fieldsDefinitions = await _getCustomFieldsDefinitionsUseCase.GetRequestCustomFieldsDefinitions(item.Project.Id.Value);
	                // Each field takes the NumericPriority of the definition with the same name,
	                // compared case-insensitively; a field with no matching definition gets null.
	                item.CustomValues.CustomFields.ForEach(f => f.NumericPriority = fieldsDefinitions.FirstOrDefault(def => def.Name.Equals(f.Name, StringComparison.OrdinalIgnoreCase))?.NumericPriority);
	                // LINQ orders null first, so fields A (2), B (no definition) and C (1) end up
	                // as B, C, A.
	                item.CustomValues.CustomFields = _customFieldsFilter.ApplyCustomFieldsFilter(item.CustomValues.CustomFields, item.Project.Process.Id.Value).OrderBy(f => f.NumericPriority).ToList();
	            }
	            _applyAttachmentsUrlReplaceUseCase.ApplyServiceDeskUrls(item);
	        }
	        return data;
	    }

	    public virtual async Task<Request> GetById(int id, string select = null)
	    {
	        // Union keeps the base fields first and drops duplicate entries.
	        var fields = Enumerable.Union(_selectFieldNames, _detailedViewFieldNames).ToList();
	        string selectApplied = select ?? Query.BuildSelect(_applyCurrentUserVoteSelectorUseCase.Apply(fields));
	        // The id filter still passes through the my-requests and permissions filters, so a
	        // request excluded by them yields null.
	        IList<Request> data = await Get(($"id={id}").Fmt(id), select: selectApplied);
	        return data.FirstOrDefault();
	    }
	    
	}
}
