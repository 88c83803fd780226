using System;

namespace HelpDesk.Services.Attributes
{
    /// <summary>
    /// Marks a use case; the start registers every class that carries it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UseCaseAttribute : Attribute
    {
    }
}
