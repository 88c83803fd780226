/*
 * A project update carrying only the Id and IsProduct, typed as a project through
 * ResourceTypes.Project.
 */
using HelpDesk.Services.Implementation;

namespace HelpDesk.Services.Dto
{
    public class ProjectSettings : IdHolder, IHaveResourceType
    {
        public bool IsProduct { get; set; }
        public string ResourceType => ResourceTypes.Project;
    }
}
