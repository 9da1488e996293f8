using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared.Ioc;

namespace Oblatix.CyveTor.Shared.StartupServices
{
    /// <summary>
    /// Starts the added steps in their order, each made from the container only when its turn comes (so a step can
    /// use what an earlier one registered), stops at the first that fails, and at the end stops every started step.
    /// </summary>
    public class StartupServiceRunner : IStartupServiceRegistry
    {
        private readonly IServiceLocator _serviceLocator;
        private readonly List<Func<IStartupService>> _factories = new List<Func<IStartupService>>();

        public StartupServiceRunner(IServiceLocator serviceLocator)
        {
            _serviceLocator = serviceLocator;
        }

        public IStartupServiceRegistry Add<T>() where T : class, IStartupService
        {
            _factories.Add(() => _serviceLocator.GetInstance<T>());
            return this;
        }

        /// <summary>True when every step started.</summary>
        public async Task<bool> RunAsync(CancellationToken cancellationToken)
        {
            var started = new Stack<IStartupService>();

            try
            {
                foreach (var factory in _factories)
                {
                    var service = factory();
                    started.Push(service);

                    if (await service.StartAsync(cancellationToken).ConfigureAwait(false) == StartupServiceStartResult.Fail)
                    {
                        return false;
                    }
                }

                return true;
            }
            finally
            {
                while (started.Count > 0)
                {
                    await started.Pop().StopAsync(CancellationToken.None).ConfigureAwait(false);
                }
            }
        }
    }
}
