/*
 * Entity Framework context for one client database file. The constructor opens SQLite with foreign
 * keys on, lets EF create the file if it is missing, then builds the tables through
 * TableClientBuilder, sets file attributes and passes itself to a ClientControllerManager that
 * shares it.
 */
using Database.Builder;
using Database.Controllers;
using DataTypes;
using Domain.Client;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.SQLite;

namespace Database.Contexts
{
    public class ClientDataContext : DbContext
    {
        /// <summary>
        /// Passing true makes the context own the connection and dispose it. ForeignKeys = true
        /// lets the schema's cascades act.
        /// </summary>
        public ClientDataContext() : base(new SQLiteConnection()
        {
            ParseViaFramework = true,
            ConnectionString = new SQLiteConnectionStringBuilder
            { DataSource = Constants.PathToPatAnalyzeClients + @"\" + Constants.ClientIdName, ForeignKeys = true }.ConnectionString
        }, true)
        {
            Database.CreateIfNotExists();
            new TableClientBuilder();
            ApplicationDataAndAccesInSystem.SetFileAttributes(Constants.PathToPatAnalyzeClients + @"\" + Constants.ClientIdName);
            ClientControllerManager = new ClientControllerManager(this);
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this, EF would map to plural names such as Trees, while the builder creates
            // singular ones.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            base.OnModelCreating(modelBuilder);
        }

        public DbSet<Tree> Tree { get; set; }
        public DbSet<TreeDetails> TreeDetails { get; set; }
        public DbSet<Test> Test { get; set; }
        public DbSet<TestExtensions> TestExtensions { get; set; }
        public DbSet<Value> Value { get; set; }
        public DbSet<ValueDetails> ValueDetails { get; set; }
        public DbSet<Config> Config { get; set; }
        public ClientControllerManager ClientControllerManager { get; set; }
    }
}
