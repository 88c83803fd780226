/*
 * Rewrites attachment links inside request text between the older "Attachment.aspx?AttachmentID=n"
 * form and the Service Desk forms, which are either scoped to a request or free. It also pulls the
 * IDs out of the free links. The configured TpUrl and ApplicationRoot are placed into regex
 * templates through Fmt. Each replacement keeps only the captured attachId number and rebuilds the
 * rest of the URL. All public methods return null when given null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.Implementation
{
    public class AttachmentsUrlReplacer
    {
        /// <summary>
        /// The prefix is optional: TpUrl, "~", or nothing, followed by an optional slash and one
        /// optional word segment. So "~/Attachment.aspx?AttachmentID=42",
        /// "Attachment.aspx?AttachmentID=42" and a full TpUrl link all match, each capturing
        /// attachId 42.
        /// </summary>
        private const string TpAttachUrlTemplate = @"(({0})|(~))?\/?(\w+/?)?(?<attachUrl>Attachment.aspx\?AttachmentID=)(?<attachId>\d+)";
        /// <summary>
        /// The request-scoped form captures requestId as well, but the replacements below keep only
        /// attachId.
        /// </summary>
        private const string SdAttachUrlTemplate = @"(?<attachUrl>{0}/api/v1/request/(?<requestId>\d+)/attachment/)(?<attachId>\d+)";
        private const string SdFreeAttachUrlTemplate = @"(?<attachUrl>{0}/api/v1/attachment/)(?<attachId>\d+)";


        private readonly IHelpDeskConnectionConfig _connectionConfig;
        private readonly IHelpDeskInfrastructureConfig _infrastructureConfig;

        public AttachmentsUrlReplacer(IHelpDeskConnectionConfig connectionConfig,
            IHelpDeskInfrastructureConfig infrastructureConfig)
        {
            _connectionConfig = connectionConfig;
            _infrastructureConfig = infrastructureConfig;
        }

        public string ChangeToServiceDeskUrls(int requestId, string description)
        {
            if (description == null) return null;

            // Example: with requestId 7, "~/Attachment.aspx?AttachmentID=42" becomes
            // "{ApplicationRoot}/api/v1/request/7/attachment/42". The doubled braces produce
            // "${attachId}", which is the regex named-group substitution.
            string tpAttachUrlTemplate = TpAttachUrlTemplate.Fmt(_connectionConfig.TpUrl);
            return Regex.Replace(
                description,
                tpAttachUrlTemplate,
                $"{_infrastructureConfig.ApplicationRoot}/api/v1/request/{requestId}/attachment/${{attachId}}");
        }

        public string ChangeToFreeServiceDeskUrl(string url)
        {
            if (url == null) return null;
            // The match pattern is the same as in ChangeToServiceDeskUrls. Only the target
            // differs: a free link with no request id.
            string tpAttachUrlTemplate = TpAttachUrlTemplate.Fmt(_connectionConfig.TpUrl);
            return Regex.Replace(
                url,
                tpAttachUrlTemplate,
                $"{_infrastructureConfig.ApplicationRoot}/api/v1/attachment/${{attachId}}");
        }

        public string ChangeToJalvaRelUrls(string description)
        {
            if (description == null) return null;
            // TrimEnd('/') stops a trailing slash on TpUrl from producing "//Attachment.aspx". The
            // request id is dropped, so both Service Desk forms collapse to the same old-style
            // link.
            string tpUrl = $"{_connectionConfig.TpUrl.TrimEnd('/')}/Attachment.aspx?AttachmentID=${{attachId}}";
            var sdUrlTemplate = SdAttachUrlTemplate.Fmt(_infrastructureConfig.ApplicationRoot);
            var sdFreeUrlTemplate = SdFreeAttachUrlTemplate.Fmt(_infrastructureConfig.ApplicationRoot);
            // The request-scoped links are replaced first and the free links second. Each pass
            // works on its own pattern, so together they convert both forms in one string.
            return Regex.Replace(
                    Regex.Replace(description, sdUrlTemplate, tpUrl),
                    sdFreeUrlTemplate,
                    tpUrl);
        }

        public IList<int> GetFreeAttachmentIds(string description)
        {
            if (description == null) return null;
            string attachUrlRegexTemplate = SdFreeAttachUrlTemplate.Fmt(_infrastructureConfig.ApplicationRoot);
            var regexMatches = Regex.Matches(description, attachUrlRegexTemplate);
            // Only free links are counted. Request-scoped links do not match this pattern. Text
            // with no matches yields an empty list, not null.
            return regexMatches.Cast<Match>()
                .Where(match => match.Success && match.Groups["attachId"].Success)
                .Select(match => int.Parse(match.Groups["attachId"].Value))
                .ToList();
        }

    }
}
