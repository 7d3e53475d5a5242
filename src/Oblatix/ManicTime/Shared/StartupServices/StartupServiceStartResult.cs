namespace Oblatix.ManicTime.Shared.StartupServices
{
    /// <summary>
    /// Started and Success: a service started and the next one may start. Failed: a service could
    /// not start, so no later one starts. Completed: the controller started every service.
    /// </summary>
    public enum StartupServiceStartResult
    {
        Started,
        Success,
        Failed,
        Completed
    }
}
