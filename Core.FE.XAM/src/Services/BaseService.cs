/*
 * Base for feature services: it holds the shared data client and the service name exposed through
 * IBaseService.
 */
using Core.FE.XAM.Services.Abstractions.Interfaces;

namespace Core.FE.XAM.Services
{
    public abstract class BaseService : IBaseService
    {
        protected BaseService(IDataService dataService, string serviceName)
        {
            DataService = dataService;
            BaseServiceName = serviceName;
        }

        public string BaseServiceName { get; }

        protected IDataService DataService { get; }
    }
}
