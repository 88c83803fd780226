/*
 * Lets a user change their profile and avatar under api/v1/profile, subject to the Guest-Disabled
 * policy. Saving maps the posted view model onto a UserBase and stores it through a use case. It
 * then refreshes the Cookies authorization info from the saved result. Avatar upload takes the
 * first form file plus crop fields and passes them, with the current user's id, to the upload use
 * case.
 */
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using HelpDesk.Controllers.Base;
using HelpDesk.Mvc;
using HelpDesk.Models;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Controllers
{
    [Route("api/v1/profile")]
    [Authorize(Policy = "Guest-Disabled")]
    [HandleUseCaseExceptions]
    public class ProfileController : AuthorizedController
    {
        readonly IUserData _userData;
        readonly UpdateProfileSettingsUseCase _updateProfileSettingsUseCase;
        readonly UploadAvatarUseCase _uploadAvatarUseCase;

        public ProfileController(IHelpDeskAppConfig appConfig, 
            IUserData userData, 
            UpdateProfileSettingsUseCase updateProfileSettingsUseCase, 
            UploadAvatarUseCase uploadAvatarUseCase,
            GetRequesterActivationDataUseCase getRequesterActivationDataUseCase)
        : base(appConfig)
        {
            _updateProfileSettingsUseCase = updateProfileSettingsUseCase;
            _uploadAvatarUseCase = uploadAvatarUseCase;
            _userData = userData;
        }
        
        [HttpPost]
        public async Task<IActionResult> SaveProfile([FromBody] UpdateProfileViewModel profileData)
        {
            var dto = new UserBase {
                FirstName = profileData.FirstName,
                LastName = profileData.LastName,
                Email = profileData.Email,
                Password = profileData.Password
            };

            // The refresh runs after Save and uses its result, including the returned Email, so if
            // Save throws the existing authorization info is not refreshed.
            var result = await _updateProfileSettingsUseCase.Save(dto);

            await HttpContext.RefreshAuthorizationInfo(
                "Cookies",
                result.Email, 
                true, 
                result);

            return Json(result);
        }


        [HttpPost("avatar")]
        public async Task<IActionResult> UploadCurrentUserAvatar([FromForm]CropRectangle crop)
        {
            // Only the first uploaded file is used and any others are ignored. A missing or
            // zero-length file falls through to the 400 response.
            var image = Request.Form.Files.FirstOrDefault();

            if (image != null && image.Length > 0)
            {
                await _uploadAvatarUseCase.Upload(
                    _userData.Id.Value,                     
                    image.ContentType, 
                    image.OpenReadStream(),
                    crop);

                return NoContent();
            }

            return BadRequest("Invalid post data");
        }
    }
}
