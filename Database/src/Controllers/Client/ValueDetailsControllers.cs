/*
 * Entity Framework data access for ValueDetails rows, which are key/value pairs linked to a Value
 * through ValueId. It uses a ClientDataContext passed in by the caller, saves each change
 * immediately and disposes the context on Dispose.
 */
using Database.Contexts;
using Domain.Client;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Database.Controllers.Client
{
    public class ValueDetailsControllers : IDisposable
    {
        private ClientDataContext _dataContext;

        public ValueDetailsControllers(ClientDataContext dataContext)
        {
            _dataContext = dataContext;
        }

        private bool disposed;

        /// <summary>
        /// All entries are added before a single SaveChanges, so the list is written in one save.
        /// </summary>
        public void AddValueDetails(List<ValueDetails> ValueDetailss)
        {
            _dataContext.ValueDetails.AddRange(ValueDetailss);
            _dataContext.SaveChanges();
        }

        public int AddValueDetails(ValueDetails ValueDetails)
        {
            _dataContext.ValueDetails.Add(ValueDetails);
            _dataContext.SaveChanges();
            return ValueDetails.Id;
        }

        public void RemoveValueDetails(ValueDetails ValueDetails)
        {
            // The row is deleted only if this context tracks the entity.
            _dataContext.ValueDetails.Remove(ValueDetails);
            _dataContext.SaveChanges();
        }

        public void RemoveValueDetails(List<ValueDetails> ValueDetailss)
        {
            _dataContext.ValueDetails.RemoveRange(ValueDetailss);
            _dataContext.SaveChanges();
        }

        public void UpdateValueDetails(ValueDetails ValueDetails)
        {
            // Marking the entry Modified sends every column in the update. Attach fails if another
            // tracked instance has the same key.
            _dataContext.ValueDetails.Attach(ValueDetails);
            _dataContext.Entry(ValueDetails).State = EntityState.Modified;
            _dataContext.SaveChanges();
        }

        public IQueryable<ValueDetails> GetValueDetails()
        {
            // Deferred query: nothing runs until it is enumerated, and that needs the context to
            // still be open.
            return _dataContext.ValueDetails.AsQueryable();
        }

        public ValueDetails GetValueDetailsById(int Id)
        {
            // Returns null when no row has that Id.
            return _dataContext.ValueDetails.Where(x => x.Id == Id).FirstOrDefault();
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

        /// <summary>
        /// Suppressing finalization after a full dispose stops the finalizer from running
        /// Dispose(false) later.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ValueDetailsControllers()
        {
            Dispose(false);
        }
    }
}
