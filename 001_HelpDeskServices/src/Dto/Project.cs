/*
 * A project, named Projects in v1 and projects in v2. The permission use cases show only projects
 * and requests whose IsProduct is true.
 */
using System.Collections.Generic;
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Dto
{
    [ApiName("Projects", "projects")]
    public class Project : IdHolder
    {
        public string Name { get; set; }
        public bool? IsProduct { get; set; }
        public Process Process { get; set; }
        public General Company { get; set; }
        public IEnumerable<CustomField> CustomFields { get; set; }
    }
}
