/*
 * Joins a base URL and a relative path so exactly one slash sits where they meet, e.g. "a//" and
 * "/b" give "a/b".
 */
using System;

namespace HelpDesk.Extensions
{
    public static class RelativeUrlExtensions
    {
        public static string CombineWithRelativeUrl(this string baseUrl, string url)
        {
            return baseUrl.TrimEnd('/') + "/" + url.TrimStart('/');
        }
    }
}
