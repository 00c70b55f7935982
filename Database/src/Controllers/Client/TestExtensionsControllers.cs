/*
 * Wraps the TestExtensions table of a ClientDataContext passed in by the caller. Each write method
 * saves straight away, and reads return either a deferred query or a single row. Disposing the
 * wrapper also disposes the context.
 */
using Database.Contexts;
using Domain.Client;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Database.Controllers.Client
{
    public class TestExtensionsControllers : IDisposable
    {
        private ClientDataContext _dataContext;

        public TestExtensionsControllers(ClientDataContext dataContext)
        {
            _dataContext = dataContext;
        }

        private bool disposed;

        /// <summary>
        /// AddRange followed by one SaveChanges writes the whole list in a single save. An empty
        /// list writes nothing.
        /// </summary>
        public void AddTestExtensions(List<TestExtensions> testExtensions)
        {
            _dataContext.TestExtensions.AddRange(testExtensions);
            _dataContext.SaveChanges();
        }

        public int AddTestExtensions(TestExtensions testExtensions)
        {
            _dataContext.TestExtensions.Add(testExtensions);
            _dataContext.SaveChanges();
            return testExtensions.Id;
        }

        public void RemoveTestExtensions(TestExtensions testExtensions)
        {
            _dataContext.TestExtensions.Remove(testExtensions);
            _dataContext.SaveChanges();
        }

        /// <summary>
        /// The entities must be tracked by this context, because RemoveRange does not accept rows
        /// loaded through another context.
        /// </summary>
        public void RemoveTestExtensions(List<TestExtensions> testExtensions)
        {
            _dataContext.TestExtensions.RemoveRange(testExtensions);
            _dataContext.SaveChanges();
        }

        public void UpdateTestExtensions(TestExtensions testExtensions)
        {
            // If another instance with the same Id is already tracked, Attach throws before the
            // update runs.
            _dataContext.TestExtensions.Attach(testExtensions);
            _dataContext.Entry(testExtensions).State = EntityState.Modified;
            _dataContext.SaveChanges();
        }

        public IQueryable<TestExtensions> GetTestExtensions()
        {
            return _dataContext.TestExtensions.AsQueryable();
        }

        public TestExtensions GetTestExtensionsById(int id)
        {
            // Returns null when no row has that id.
            return _dataContext.TestExtensions.Where(x => x.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Only the disposing path touches the context. The finalizer path just clears the field,
        /// and the disposed flag turns any later call into a no-op.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    _dataContext.Dispose();
                }
                _dataContext = null;
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~TestExtensionsControllers()
        {
            Dispose(false);
        }
    }
}
