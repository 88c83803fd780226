/*
 * Saves a help-desk request for the current user. It checks that the user is logged in and owns
 * the request, then copies only the allowed fields into a fresh object. A new request (null Id)
 * gets the user as owner and sole requester, is marked external, and its project, priority and
 * type must each be in the set from its lookup use case. The request is then saved through the
 * repository, and each free attachment found in its description is linked to the saved id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.Asserts;

namespace HelpDesk.Services.UseCases {
    [UseCase]
    public class SaveRequestsUseCase {
        private readonly IRepository _repository;
        private readonly GetProductsUseCase _getProductsUseCase;
        private readonly GetPrioritiesUseCase _getPrioritiesUseCase;
        private readonly GetRequestTypesUseCase _getRequestTypesUseCase;
        private readonly IUserData _userData;
        private readonly AssertUserIsLoggedInAndExistsUseCase _assertUserIsLoggedInAndExistsUseCase;
        private readonly AssertUserIsEditingOwnRequestUseCase _assertUserIsEditingOwnRequestUseCase;
        private readonly AttachmentsUrlReplacer _attachmentsUrlReplacer;
        private readonly LinkAttachmentToRequestUseCase _linkAttachmentUseCase;
        private readonly ApplyAttachmentsUrlReplaceUseCase _applyAttachmentsUrlReplaceUseCase;

        public SaveRequestsUseCase(IRepository repository, GetProductsUseCase getProductsUseCase, GetPrioritiesUseCase getPrioritiesUseCase, GetRequestTypesUseCase getRequestTypesUseCase,
            AssertUserIsLoggedInAndExistsUseCase assertUserIsLoggedInAndExistsUseCase, AssertUserIsEditingOwnRequestUseCase assertUserIsEditingOwnRequestUseCase, IUserData userData,
            AttachmentsUrlReplacer attachmentsUrlReplacer, LinkAttachmentToRequestUseCase linkAttachmentUseCase, ApplyAttachmentsUrlReplaceUseCase applyAttachmentsUrlReplaceUseCase) {
            _repository = repository;
            _getProductsUseCase = getProductsUseCase;
            _getPrioritiesUseCase = getPrioritiesUseCase;
            _getRequestTypesUseCase = getRequestTypesUseCase;
            _userData = userData;
            _attachmentsUrlReplacer = attachmentsUrlReplacer;
            _linkAttachmentUseCase = linkAttachmentUseCase;
            _applyAttachmentsUrlReplaceUseCase = applyAttachmentsUrlReplaceUseCase;
            _assertUserIsEditingOwnRequestUseCase = assertUserIsEditingOwnRequestUseCase;
            _assertUserIsLoggedInAndExistsUseCase = assertUserIsLoggedInAndExistsUseCase;
        }

        public async Task<SaveRequest> Save(SaveRequest request) {
            // Both asserts are awaited before the request is filtered or saved.
            await _assertUserIsLoggedInAndExistsUseCase.Assert("Guest can not add request");
            await _assertUserIsEditingOwnRequestUseCase.Assert(request, "You are not allowed to edit this request");

            // From here on, request is the filtered copy, so fields that FilterAllowedFields does
            // not copy, such as a caller-supplied Owner or SourceType, are dropped.
            request = FilterAllowedFields(request);

            // On an edit, the owner, requesters and source type stay unset and the three set
            // checks are skipped.
            if (request.Id == null) {
                var requester = new Requester { Id = _userData.Id };
                request.Owner = requester;
                // Any Requesters the caller sent, which the filter keeps only for new requests,
                // are replaced by a list holding just the current user.
                request.Requesters = new List<Requester> { requester };
                request.SourceType = SourceTypeEnum.External;

                var project = request.Project;
                var products = await _getProductsUseCase.Get();
                // Each of the three checks compares an id-only value produced by PullId against
                // the full list fetched for it.
                Should.Be.InSet(project, products);

                var priority = request.Priority;
                var priorities = await _getPrioritiesUseCase.GetRequestPriorities();
                Should.Be.InSet(priority, priorities);

                var requestType = request.RequestType;
                var requestTypes = await _getRequestTypesUseCase.Get();
                Should.Be.InSet(requestType, requestTypes);
            }

            // Free attachment ids are read from the description before ApplyJalvarelUrls is
            // applied to the request.
            IList<int> freeAttachmentIds = _attachmentsUrlReplacer.GetFreeAttachmentIds(request.Description);
            _applyAttachmentsUrlReplaceUseCase.ApplyJalvarelUrls(request);
            // The returned request must carry an Id, because Id.Value is read below.
            request = await _repository.Save(request);

            // A failed link is swallowed: the remaining ids are not linked, but the saved request
            // is still returned.
            try {
                foreach (var attachment in freeAttachmentIds) {
                    await _linkAttachmentUseCase.Link(attachment, request.Id.Value);
                }
            } catch {
            }
            return request;
        }

        /// <summary>
        /// Builds a new object from a whitelist of fields. Requesters are kept only when Id is
        /// null, so an edit never carries them.
        /// </summary>
        private static SaveRequest FilterAllowedFields(SaveRequest request) {
            return new SaveRequest {
                Id = request.Id,
                Name = request.Name,
                Description = request.Description,
                IsPrivate = request.IsPrivate,
                Project = request.Project.PullId<Project>(),
                Priority = request.Priority.PullId<Priority>(),
                RequestType = request.RequestType.PullId<RequestType>(),
                Requesters = request.Id == null ? request.Requesters : null,
                CustomFields = request.CustomFields,
            };
        }

    }
}
