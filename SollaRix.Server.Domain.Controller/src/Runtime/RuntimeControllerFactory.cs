/*
 * Creates RuntimeController instances by calling an injected delegate behind an asynchronous
 * interface.
 */
using System;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Controller.Runtime
{
    public class RuntimeControllerFactory : IRuntimeControllerFactory
    {
        private readonly Func<RuntimeController> _controllerFactory;

        public RuntimeControllerFactory(Func<RuntimeController> controllerFactory)
        {
            _controllerFactory = controllerFactory;
        }

        public Task<RuntimeController> CreateAsync()
        {
            // The delegate runs synchronously, so an exception it throws propagates directly
            // instead of faulting a returned task.
            return Task.FromResult(_controllerFactory());
        }
    }
}
