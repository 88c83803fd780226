using Newtonsoft.Json;

namespace HelpDesk.Services.Dto.Validators
{
    public static class JsonValidator
    {
        /// <summary>
        /// Reads JSON text as T; null where the text can't be read as one.
        /// </summary>
        public static T ConvertTo<T>(this string json) where T : class
        {
            try
            {
                return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
