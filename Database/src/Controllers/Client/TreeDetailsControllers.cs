/*
 * Entity Framework data access for TreeDetails rows, which are key/value pairs linked to a Tree
 * node through TreeId. It uses a ClientDataContext passed in by the caller, saves after every add,
 * remove and update, and disposes that context when it is disposed.
 */
using Database.Contexts;
using Domain.Client;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Database.Controllers.Client
{
    public class TreeDetailsControllers : IDisposable
    {
        private ClientDataContext _dataContext;

        public TreeDetailsControllers(ClientDataContext dataContext)
        {
            _dataContext = dataContext;
        }

        private bool disposed;

        /// <summary>
        /// Adds the whole list and saves it once.
        /// </summary>
        public void AddTreeDetails(List<TreeDetails> treeDetails)
        {
            _dataContext.TreeDetails.AddRange(treeDetails);
            _dataContext.SaveChanges();
        }

        /// <summary>
        /// Returns the Id generated by the database, which is set only after SaveChanges succeeds.
        /// </summary>
        public int AddTreeDetails(TreeDetails treeDetails)
        {
            _dataContext.TreeDetails.Add(treeDetails);
            _dataContext.SaveChanges();
            return treeDetails.Id;
        }

        public void RemoveTreeDetails(TreeDetails treeDetails)
        {
            _dataContext.TreeDetails.Remove(treeDetails);
            _dataContext.SaveChanges();
        }

        public void RemoveTreeDetails(List<TreeDetails> treeDetails)
        {
            _dataContext.TreeDetails.RemoveRange(treeDetails);
            _dataContext.SaveChanges();
        }

        public void UpdateTreeDetails(TreeDetails treeDetails)
        {
            // Attaching then marking Modified overwrites every column of the row, so fields left
            // unset on the object are written as they are.
            _dataContext.TreeDetails.Attach(treeDetails);
            _dataContext.Entry(treeDetails).State = EntityState.Modified;
            _dataContext.SaveChanges();
        }

        public IQueryable<TreeDetails> GetTreeDetails()
        {
            // Returns a deferred query. Enumerate it before this controller is disposed.
            return _dataContext.TreeDetails.AsQueryable();
        }

        public TreeDetails GetTreeDetailsById(int Id)
        {
            // Returns null when the Id is absent.
            return _dataContext.TreeDetails.Where(x => x.Id == Id).FirstOrDefault();
        }

        /// <summary>
        /// The flag makes repeated Dispose calls harmless. The context is disposed only when
        /// disposing is true, not from the finalizer.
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

        ~TreeDetailsControllers()
        {
            Dispose(false);
        }
    }
}
