/*
 * Handles requester activation over HTTP, with every action receiving a token, date and valid
 * value as request parameters. The GET returns whatever activation data the use case resolves for
 * those three values. The first POST builds a requester from the body, activates it and refreshes
 * cookie authorization for the result. The avatar POST first resolves the same values and uploads
 * only when they point at the posted user id.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using HelpDesk.Controllers.Base;
using HelpDesk.Models;
using HelpDesk.Mvc;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using HelpDesk.Services.UseCases.Exceptions;
using System.Linq;

namespace HelpDesk.Controllers
{
    [Route("api/v1/profile/activate")]
    [HandleUseCaseExceptions]
    public class RequesterActivationController : BaseController
    {
        readonly GetRequesterActivationDataUseCase _getRequesterActivationDataUseCase;
        readonly UploadAvatarUseCase _uploadAvatarUseCase;
        readonly ActivateRequesterUseCase _activateRequesterUseCase;
        
        public RequesterActivationController(
            IHelpDeskAppConfig appConfig,
            GetRequesterActivationDataUseCase getRequesterActivationDataUseCase,
            UploadAvatarUseCase uploadAvatarUseCase,
            ActivateRequesterUseCase activateRequesterUseCase
            ) : base(appConfig)
        {
            _getRequesterActivationDataUseCase = getRequesterActivationDataUseCase;
            _uploadAvatarUseCase = uploadAvatarUseCase;
            _activateRequesterUseCase = activateRequesterUseCase;
        }

        [HttpGet]
        public async Task<IActionResult> GetActivationData(string token, string date, string valid)
        {
            var model = await _getRequesterActivationDataUseCase.Get(token, date, valid);
            return Json(model);
        }

        [HttpPost("{userId:int}")]
        public async Task<IActionResult> ActivateRequester(int userId, string token, string date, string valid, [FromBody] ActivateRequesterViewModel updateProfileViewModel)
        {
            // Only id, names and password come from the client; the email used below is read from
            // the use case's result.
            var requester = new Requester
            {
                Id = userId,
                FirstName = updateProfileViewModel.FirstName,
                LastName = updateProfileViewModel.LastName,
                Password = updateProfileViewModel.Password
            };
            var activatedRequester = await _activateRequesterUseCase.Activate(requester, token, date, valid);
            
            // Uses the email of the requester returned by activation, not anything from the
            // request body.
            await HttpContext.RefreshAuthorizationInfo("Cookies", activatedRequester.Email, true, activatedRequester);
                    
            return Json(activatedRequester);   
        }

        [HttpPost("{userId:int}/avatar")]
        public async Task<IActionResult> UploadCurrentUserAvatar(int userId, string token, string date, string valid, [FromForm]CropRectangle crop)
        {
            var requester = await _getRequesterActivationDataUseCase.Get(token, date, valid);
            // A null result also fails, because null?.Id is null and never equals an int; link
            // data for user 7 posted to userId 8 is forbidden.
            if (requester?.Id != userId)
            {
                throw new ActionForbiddenException("The activation link is not valid for this requester");
            }
            // Only the first uploaded form file is used.
            var file = Request.Form.Files.FirstOrDefault();
            // A missing or zero-length file falls through to the 400 response without calling the
            // upload use case.
            if (file != null && file.Length > 0)
            {
                await _uploadAvatarUseCase.Upload(userId, file.ContentType, file.OpenReadStream(), crop);

                return NoContent();
            }
            
            return BadRequest("Invalid post data");
        }
    }
}
