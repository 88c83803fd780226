using System;

namespace HelpDesk.Services.Interfaces.Network
{
    /// <summary>
    /// The resource names of a DTO in each REST API version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ApiNameAttribute : Attribute
    {
        public ApiNameAttribute(string v1, string v2)
        {
            V1 = v1;
            V2 = v2;
        }

        public string V1 { get; }
        public string V2 { get; }
    }

    public enum RestApiVersion
    {
        V1,
        V2
    }
}
