/*
 * Small helpers used across the services. They cover invariant-culture formatting, HTTP status
 * checks, sequence helpers, conversions between streams and JSON, adding query parameters to a
 * URL, and copying ids between DTOs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using HelpDesk.Services.Dto;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;

namespace HelpDesk.Services.Extensions
{
    public static class CommonExtensions
    {
        public static string Fmt(this string format, params object[] args)
        {
            // The invariant culture makes numbers placed in query text, such as ids in where
            // clauses, format the same on every server locale; "id = {0}".Fmt(5) gives "id = 5".
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// True for the 2xx codes.
        /// </summary>
        public static bool IsSuccessful(this HttpStatusCode statusCode)
        {
            return (int)statusCode >= 200 && (int)statusCode <= 299;
        }

        /// <summary>
        /// Runs action on each item in order, on any sequence rather than only a List; calling it
        /// on a null sequence throws.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// The values of the ids that are set.
        /// </summary>
        public static IEnumerable<int> SelectValues<T>(this IEnumerable<T> items, Func<T, int?> selector)
        {
            // For example, ids {3, null, 7} give {3, 7}; the result is lazy, so the selector runs
            // only when it is enumerated.
            return items.Select(selector).Where(id => id.HasValue).Select(id => id.Value);
        }

        public static MemoryStream ToMemoryStream(this Stream stream)
        {
            var memoryStream = new MemoryStream();
            // Copies from the source's current position to its end; the source stays open.
            stream.CopyTo(memoryStream);
            // The copy is rewound so that readers start at its first byte.
            memoryStream.Position = 0;
            return memoryStream;
        }

        public static Uri AddQueryParameter(this Uri uri, string name, string value)
        {
            // A null value becomes an empty string, so name= is still appended; the uri passed in
            // is left unchanged.
            return new Uri(QueryHelpers.AddQueryString(uri.ToString(), name, value ?? string.Empty));
        }

        public static void Serialize<T>(this T data, Stream stream)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
            // Writes UTF-8 JSON at the stream's current position, then rewinds to 0 so the stream
            // can be read or uploaded from the start.
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
        }

        public static T Deserialize<T>(this Stream stream)
        {
            // Rewinds before reading; disposing the reader also closes the stream, so it can't be
            // used afterwards.
            stream.Position = 0;
            using (var reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// A new T carrying only the source's id; null for no source.
        /// </summary>
        public static T PullId<T>(this IdHolder source) where T : IdHolder, new()
        {
            // For example, a Project with Id 4 and a Name gives a new T with Id 4 and every other
            // field at its default.
            return source == null ? null : new T { Id = source.Id };
        }
    }
}
