/*
 * Serves a requester's avatar as a file, taking the content, content type and file name from the
 * download use case and returning them unchanged.
 */
using System.Threading.Tasks;

using HelpDesk.Controllers.Base;
using HelpDesk.Models;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Controllers
{
    [Route("api/v1/[controller]")]
    public class UserController : BaseController
    {
        private readonly DownloadAvatarUseCase _downloadAvatarUseCase;

        public UserController(
            IHelpDeskAppConfig appConfig, 
            DownloadAvatarUseCase downloadAvatarUseCase) 
            : base(appConfig)
        {
            _downloadAvatarUseCase = downloadAvatarUseCase;
        }

        /// <summary>
        /// The int route constraint sends only numeric ids here; size is an optional value that
        /// stays null when omitted.
        /// </summary>
        [HttpGet("{requesterId:int}/avatar")]
        public async Task<IActionResult> GetAvatar(int requesterId, int? size)
        {
            var file = await _downloadAvatarUseCase.Download(requesterId, size);
            return File(file.Content, file.ContentType, file.FileName);
        }
    }
}
