using System;

namespace ManicTime.Client.Win.Migrator
{
    /// <summary>
    /// Ends the program with its message and a fixed exit code.
    /// </summary>
    public class ExitException : Exception
    {
    }
}
