/*
 * Builds relative API paths for resource types from the configured RestApiVersion and the
 * ApiNameAttribute placed on the type. ForResource calls GetResourceName, which reads the
 * attribute by reflection and selects its V1 or V2 name through a static table keyed by version.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Implementation
{
    public class RestApi : IRestApi
    {
        private readonly RestApiVersion _version;

        public RestApi(RestApiVersion version) {
            _version = version;
        }

        public string ForResource<T>() {
            string resourceName = GetResourceName<T>();

            // Example: with version V2 and an attribute whose V2 value is "tickets", the result is
            // "/api/v2/tickets".
            return $"/api/{_version.ToString().ToLower()}/{resourceName}";
        }

        public string GetResourceName<T>() {
            var apiName = GetApiNameAttribute<T>();

            Func<ApiNameAttribute, string> resourceNameBuilder;
            // A version that has no entry in the table below causes a NotSupportedException, even
            // though the instance was constructed with it.
            if (_resourceNameBuilders.TryGetValue(_version, out resourceNameBuilder) == false) {
                throw new NotSupportedException("{0}.{1} is not supported".Fmt(nameof(RestApiVersion), _version));
            }

            return resourceNameBuilder(apiName);
        }

        private ApiNameAttribute GetApiNameAttribute<T>() {
            var type = typeof(T);

            // The "as" cast yields null when the type has no ApiNameAttribute, which the next
            // check turns into an ArgumentException naming the type.
            ApiNameAttribute apiName = type.GetTypeInfo().GetCustomAttribute(typeof(ApiNameAttribute)) as ApiNameAttribute;
            if (apiName == null) {
                throw new ArgumentException("{0} is missing for type {1}".Fmt(nameof(ApiNameAttribute), type.FullName));
            }
            return apiName;
        }

        /// <summary>
        /// The table is static and read-only, so all instances share it; supporting another version
        /// means adding a selector here.
        /// </summary>
        private static readonly IReadOnlyDictionary<RestApiVersion, Func<ApiNameAttribute, string>> _resourceNameBuilders =
            new Dictionary<RestApiVersion, Func<ApiNameAttribute, string>> {
                { RestApiVersion.V1, attr => attr.V1 },
                { RestApiVersion.V2, attr => attr.V2 },
            };
    }
}
