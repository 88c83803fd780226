/*
 * A workflow state of a request, named EntityStates in v1 and entityStates in v2. It carries the
 * nullable IsInitial, IsFinal, IsPlanned and IsWip flags, and Workflow links the state to a
 * Process.
 */
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Dto
{
    [ApiName("EntityStates", "entityStates")]
    public class EntityState : IdHolder
    {
        public string Name { get; set; }
        public decimal? NumericPriority { get; set; }
        public bool? IsInitial { get; set; }
        public bool? IsFinal { get; set; }
        public bool? IsPlanned { get; set; }
        public bool? IsWip { get; set; }
        public Workflow Workflow { get; set; }
    }

    public class Workflow : IdHolder
    {
        public Process Process { get; set; }
    }
}
