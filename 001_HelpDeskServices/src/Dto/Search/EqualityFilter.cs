/*
 * Search filter pairing one field with one value, typed "equality".
 */
namespace HelpDesk.Services.Dto.Search
{
    public class EqualityFilter : IFilter
    {
        public string Field { get; set; }
        public string Value { get; set; }

        public string Type => "equality";
    }
}
