namespace Oblatix.CyveTor.Shared.Plugins
{
    public interface IServiceRegistry
    {
        /// <summary>Registers <typeparamref name="T"/> as a single instance that the container builds on first use.</summary>
        void RegisterInstance<T>() where T : class;

        /// <summary>Registers the given instance as a <typeparamref name="T"/>; several instances of one service are all kept.</summary>
        void RegisterInstance<T>(T instance) where T : class;
    }
}
