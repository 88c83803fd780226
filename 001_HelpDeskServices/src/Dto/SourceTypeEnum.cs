/*
 * Where a saved request came from; External is the only value.
 */
namespace HelpDesk.Services.Dto
{
    public enum SourceTypeEnum
    {
        External
    }
}
