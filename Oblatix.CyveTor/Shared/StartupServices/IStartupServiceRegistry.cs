namespace Oblatix.CyveTor.Shared.StartupServices
{
    public interface IStartupServiceRegistry
    {
        /// <summary>Adds a step after those added before; it is made when its turn comes.</summary>
        IStartupServiceRegistry Add<T>() where T : class, IStartupService;
    }
}
