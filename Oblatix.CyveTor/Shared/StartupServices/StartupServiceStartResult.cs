namespace Oblatix.CyveTor.Shared.StartupServices
{
    public enum StartupServiceStartResult
    {
        Success,

        /// <summary>The start goes no further: the following steps are not started.</summary>
        Fail
    }
}
