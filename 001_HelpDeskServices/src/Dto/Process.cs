/*
 * A process, named Processes in v1 and processes in v2, with its custom fields and projects;
 * ApplyCustomFieldsFilterUseCase filters fields by process id.
 */
using System.Collections.Generic;
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Dto
{
    [ApiName("Processes", "processes")]
    public class Process : IdHolder
    {
        public string Name { get; set; }
        public IEnumerable<CustomField> CustomFields { get; set; }
        public IEnumerable<Project> Projects { get; set; }
    }
}
