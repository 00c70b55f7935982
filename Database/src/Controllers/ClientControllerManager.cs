/*
 * Bundles the controllers of one client database, building each one around the same
 * ClientDataContext so that they all read and write through one shared context. The properties are
 * get-only and set once in the constructor, so a manager stays tied to the context it was made
 * with, and working with another client's file needs a new manager.
 */
using Database.Contexts;
using Database.Controllers.Client;

namespace Database.Controllers
{
    /// <summary>
    /// The controllers of one client database.
    /// </summary>
    public class ClientControllerManager
    {
        public ClientControllerManager(ClientDataContext dataContext)
        {
            TreeControllers = new TreeControllers(dataContext);
            TreeDetailsControllers = new TreeDetailsControllers(dataContext);
            TestControllers = new TestControllers(dataContext);
            TestExtensionsControllers = new TestExtensionsControllers(dataContext);
            ValueControllers = new ValueControllers(dataContext);
            ValueDetailsControllers = new ValueDetailsControllers(dataContext);
            ConfigControllers = new ConfigControllers(dataContext);
        }

        public TreeControllers TreeControllers { get; }
        public TreeDetailsControllers TreeDetailsControllers { get; }
        public TestControllers TestControllers { get; }
        public TestExtensionsControllers TestExtensionsControllers { get; }
        public ValueControllers ValueControllers { get; }
        public ValueDetailsControllers ValueDetailsControllers { get; }
        public ConfigControllers ConfigControllers { get; }
    }
}
