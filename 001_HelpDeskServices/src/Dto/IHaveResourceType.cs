/*
 * Lets a DTO state its resource type, as ProjectSettings does with ResourceTypes.Project.
 */
namespace HelpDesk.Services.Dto
{
    public interface IHaveResourceType
    {
        string ResourceType { get; }
    }
}
