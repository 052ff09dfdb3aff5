using System;

namespace Zendedex.SecretServer.Client.Rhel6.Infrastructure.Attributes
{
    /// <summary>
    /// The name that the start registers a command under, e.g. [CommandName("init")].
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CommandNameAttribute : Attribute
    {
        public CommandNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
