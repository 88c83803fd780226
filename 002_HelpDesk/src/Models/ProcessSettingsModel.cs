/*
 * Groups a process's id and name with its projects and its custom field settings. Each
 * CustomFieldSettingsModel carries a field name, a numeric priority and an availability flag.
 */
using System.Collections.Generic;
using HelpDesk.Services.Dto;

namespace HelpDesk.Models
{
    public class ProcessSettingsModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public IEnumerable<Project> Projects { get; set; }
        public IEnumerable<CustomFieldSettingsModel> CustomFields { get; set; }
    }
    
    public class CustomFieldSettingsModel
    {
        public string Name { get; set; }
        public decimal NumericPriority { get; set; }
        public bool IsAvailable { get; set; }
    }
}
