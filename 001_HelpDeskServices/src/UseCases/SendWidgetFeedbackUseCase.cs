/*
 * Turns widget feedback into a saved request. It resolves the author by email, fills in or checks
 * the request's fields, saves the request and then uploads the attached files against it. The
 * author is found by trying an existing requester first, then an existing user, and only then
 * saving the given requester as new. The request is changed in place before the save because the
 * save writes those fields. Uploads need the saved Id, so they run only after the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.UseCases.Exceptions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class SendWidgetFeedbackUseCase
    {
        private readonly GetCustomFieldsDefinitionsUseCase _getCustomFieldsDefinitionsUseCase;
        private readonly IRepository _repository;
        private readonly GetRequestersUseCase _getRequestersUseCase;
        private readonly GetProductsUseCase _getProductsUseCase;
        private readonly GetUsersUseCase _getUsersUseCase;
        private readonly UploadAttachmentUseCase _uploadAttachmentUseCase;

        public SendWidgetFeedbackUseCase(
            UploadAttachmentUseCase uploadAttachmentUseCase, 
            GetRequestersUseCase getRequestersUseCase, 
            GetUsersUseCase getUsersUseCase, 
            IRepository repository,
            GetProductsUseCase getProductsUseCase,
            GetCustomFieldsDefinitionsUseCase getCustomFieldsDefinitionsUseCase)
        {
            _uploadAttachmentUseCase = uploadAttachmentUseCase;
            _getRequestersUseCase = getRequestersUseCase;
            _getUsersUseCase = getUsersUseCase;
            _repository = repository;
            _getProductsUseCase = getProductsUseCase;
            _getCustomFieldsDefinitionsUseCase = getCustomFieldsDefinitionsUseCase;
        }

        public async Task<SaveRequest> SendFeedback(
            Requester requester, 
            SaveRequest feedback,
            IEnumerable<FormFile> files)
        {
            var author = await GetFeedbackAuthor(requester);

            // This changes feedback in place. It can throw ErrorResponseException before anything
            // is saved.
            await PrepareRequest(author, feedback);

            //Source type is always external here, we don't need to check on client
            var savedFeedback = await _repository.Save(feedback);

            // If any upload throws, the loop stops and the error is swallowed. The request stays
            // saved, and files after the failing one are not uploaded.
            try
            {
                foreach (var file in files)
                {
                    await _uploadAttachmentUseCase.UploadAttachment(file.FileName, file.ContentType, file.Content, savedFeedback.Id);
                }
            }
            catch
            {
            }

            return savedFeedback;
        }

        private async Task PrepareRequest(UserBase author, SaveRequest request)
        {
            // A missing project is filled in only when exactly one product exists. With zero or
            // two or more products the call throws.
            if (request.Project == null)
            {
                var projects = await _getProductsUseCase.Get();
                if (projects.Count == 1)
                {
                    request.Project = new Project { Id = projects[0].Id };
                }
                else
                {
                    throw new ErrorResponseException("Project should be specified");
                }
            }

            // Custom fields are filtered only when some are given. A null or empty list is left as
            // it is.
            if (request.CustomFields != null && request.CustomFields.Any())
            {
                var customFieldsInProject = (await _getCustomFieldsDefinitionsUseCase.GetRequestCustomFieldsDefinitions(request.Project.Id.Value, false)).Select(field => field.Name);
                // This keeps only fields whose names match a definition in the request's project,
                // ignoring case. For example, "Priority" is kept when "priority" is defined, and
                // "Color" is dropped when it is not defined.
                request.CustomFields = request.CustomFields.Where(field => customFieldsInProject.Contains(field.Name, StringComparer.OrdinalIgnoreCase)).ToList();
            }

            // Any owner or requesters sent by the client are replaced, so the author is both owner
            // and sole requester.
            request.Owner = new UserBase {Id = author.Id};
            request.Requesters = new List<Requester> {new Requester {Id = author.Id}};
            request.SourceType = SourceTypeEnum.External;
        }

        private async Task<UserBase> GetFeedbackAuthor(Requester requester)
        {
            var author = await _getRequestersUseCase.GetByEmail(requester.Email);

            // No requester has this email, so an existing user with it as login or email becomes
            // the author. No new requester is created in that case.
            if (author == null)
            {
                var existingUser = await _getUsersUseCase.GetByLoginOrEmail(requester.Email);
                if (existingUser != null)
                    return existingUser;
                
                // The new requester is saved, and the returned object supplies the Id used for
                // owner and requester.
                author = await _repository.Save(requester);
            }

            return author;
        }
    }
}
