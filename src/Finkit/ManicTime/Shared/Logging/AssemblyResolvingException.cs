using System;

namespace Finkit.ManicTime.Shared.Logging
{
    /// <summary>
    /// An assembly could not be supplied to the runtime's resolve request.
    /// </summary>
    public class AssemblyResolvingException : Exception
    {
        public AssemblyResolvingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
