/*
 * Entity Framework data access for Test rows, using a ClientDataContext passed in by the caller.
 * Every add, remove and update calls SaveChanges at once, so each call is a separate save. Dispose
 * also disposes that context, which ends its use for anyone else holding the same instance.
 */
using Database.Contexts;
using Domain.Client;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Database.Controllers.Client
{
    public class TestControllers : IDisposable
    {
        private ClientDataContext _dataContext;

        public TestControllers(ClientDataContext dataContext)
        {
            _dataContext = dataContext;
        }

        private bool disposed;

        public void AddTest(List<Test> tests)
        {
            _dataContext.Test.AddRange(tests);
            _dataContext.SaveChanges();
        }

        /// <summary>
        /// SaveChanges fills in the database-generated key, so the returned Id is the new row's
        /// value.
        /// </summary>
        public int AddTest(Test test)
        {
            _dataContext.Test.Add(test);
            _dataContext.SaveChanges();
            return test.Id;
        }

        public void RemoveTest(Test test)
        {
            _dataContext.Test.Remove(test);
            _dataContext.SaveChanges();
        }

        public void RemoveTest(List<Test> tests)
        {
            _dataContext.Test.RemoveRange(tests);
            _dataContext.SaveChanges();
        }

        public void UpdateTest(Test test)
        {
            // Attach throws if the context already tracks another Test with the same Id. Marking
            // the entry Modified makes EF write every column, not only the changed ones.
            _dataContext.Test.Attach(test);
            _dataContext.Entry(test).State = EntityState.Modified;
            _dataContext.SaveChanges();
        }

        /// <summary>
        /// The query is deferred and tied to this context. It runs only when enumerated, so the
        /// context must still be alive at that point.
        /// </summary>
        public IQueryable<Test> GetTests()
        {
            return _dataContext.Test.AsQueryable();
        }

        public Test GetTestById(int Id)
        {
            // Returns null when no row has that Id.
            return _dataContext.Test.Where(x => x.Id == Id).FirstOrDefault();
        }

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

        ~TestControllers()
        {
            Dispose(false);
        }
    }
}
