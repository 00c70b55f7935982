/*
 * Exposes a client database's Config table as an IQueryable, read through the ClientDataContext
 * handed to the constructor.
 */
using Database.Contexts;
using Domain.Client;
using System.Linq;

namespace Database.Controllers.Client
{
    public class ConfigControllers
    {
        private ClientDataContext _dataContext;

        public ConfigControllers(ClientDataContext dataContext)
        {
            _dataContext = dataContext;
        }

        public IQueryable<Config> GetConfig()
        {
            return _dataContext.Config.AsQueryable();
        }
    }
}
