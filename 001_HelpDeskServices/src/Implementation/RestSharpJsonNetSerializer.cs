/*
 * Adapts Json.NET to RestSharp's ISerializer and IDeserializer interfaces. The constructor creates
 * a single JsonSerializer, and both directions use it. It writes camel-case property names, leaves
 * out null values, ignores JSON members that have no matching property, and handles dates as UTC.
 */
using System.IO;
using RestSharp.Deserializers;
using RestSharp.Serializers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace HelpDesk.Services.Implementation
{
    public class RestSharpJsonNetSerializer : ISerializer, IDeserializer
    {
        private JsonSerializer Serializer { get; set; }

        /// <summary>
        /// DateFormat, RootElement and Namespace below are settable, but neither Serialize nor
        /// Deserialize reads them.
        /// </summary>
        public string ContentType { get; set; } = "application/json;charset=utf-8";

        public string DateFormat { get; set; }

        public string RootElement { get; set; }

        public string Namespace { get; set; }

        public RestSharpJsonNetSerializer() {
            Serializer = new JsonSerializer {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = DefaultValueHandling.Include,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
        }

        public T Deserialize<T>(RestSharp.IRestResponse response) {
            // The whole response body is read from response.Content as one string, and both
            // readers are disposed once deserialization returns.
            using (var stringReader = new StringReader(response.Content)) {
                using (var jsonTextReader = new JsonTextReader(stringReader)) {
                    return Serializer.Deserialize<T>(jsonTextReader);
                }
            }
        }

        public string Serialize(object obj) {
            using (var stringWriter = new StringWriter()) {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter)) {
                    // The output is indented and uses double quotes.
                    jsonTextWriter.Formatting = Formatting.Indented;
                    jsonTextWriter.QuoteChar = '"';

                    Serializer.Serialize(jsonTextWriter, obj);

                    // The JSON text is read from the StringWriter while it is still open inside
                    // the using block.
                    return stringWriter.ToString();
                }
            }
        }
    }
}
