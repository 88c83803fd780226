/*
 * Builds an avatar URL on the configured TpUrl host for a requester and downloads it through
 * TpFileClient, raising sizes that are too small to a default.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Interfaces;
using File = HelpDesk.Services.Dto.File;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class DownloadAvatarUseCase
    {
        private readonly IHelpDeskConnectionConfig _connectionConfig;
        private readonly TpFileClient _tpFileClient;
        private const int DefaultSize = 32;
        
        public DownloadAvatarUseCase(IHelpDeskConnectionConfig connectionConfig, TpFileClient tpFileClient)
        {
            _tpFileClient = tpFileClient;
            _connectionConfig = connectionConfig;
        }

        public async Task<File> Download(int requesterId, int? size)
        {
            // A null size and any size under 16 fall back to 32. For example, size 8 becomes 32,
            // while size 64 is kept.
            size = size.GetValueOrDefault() < 16 ? DefaultSize : size;
            
            Uri uri = new Uri($"{_connectionConfig.TpUrl}/avatar.ashx?UserId={requesterId}&size={size}");

            return await _tpFileClient.DownloadFile(uri);
        }
    }
}
