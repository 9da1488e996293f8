/*
 * Resolves a service of a reference type from the program's container.
 */
namespace Oblatix.CyveTor.Shared.Ioc
{
    public interface IServiceLocator
    {
        T GetInstance<T>() where T : class;
    }
}
