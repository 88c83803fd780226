/*
 * Common shape of search filters: each exposes a fixed type string.
 */
namespace HelpDesk.Services.Dto.Search
{
    public interface IFilter
    {
        string Type { get; }
    }
}
