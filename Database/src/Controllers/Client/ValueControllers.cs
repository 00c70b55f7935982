/*
 * Entity Framework data access for Value rows over a ClientDataContext passed in by the caller.
 * Writes save immediately. The list query leaves out rows with a negative Type, while the lookup
 * by Id does not. Disposing the controller also disposes the context.
 */
using Database.Contexts;
using Domain.Client;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Database.Controllers.Client
{
    public class ValueControllers : IDisposable
    {
        private ClientDataContext _dataContext;

        public ValueControllers(ClientDataContext dataContext)
        {
            _dataContext = dataContext;
        }

        private bool disposed;

        public void AddValue(List<Value> Values)
        {
            _dataContext.Value.AddRange(Values);
            _dataContext.SaveChanges();
        }

        /// <summary>
        /// After SaveChanges the entity carries its generated Id, which is returned.
        /// </summary>
        public int AddValue(Value Value)
        {
            _dataContext.Value.Add(Value);
            _dataContext.SaveChanges();
            return Value.Id;
        }

        public void RemoveValue(Value Value)
        {
            _dataContext.Value.Remove(Value);
            _dataContext.SaveChanges();
        }

        public void RemoveValue(List<Value> Values)
        {
            _dataContext.Value.RemoveRange(Values);
            _dataContext.SaveChanges();
        }

        /// <summary>
        /// Attach throws if the context already tracks another Value with this Id.
        /// </summary>
        public void UpdateValue(Value Value)
        {
            _dataContext.Value.Attach(Value);
            _dataContext.Entry(Value).State = EntityState.Modified;
            _dataContext.SaveChanges();
        }

        public IQueryable<Value> GetValues()
        {
            // Only rows with Type of 0 or more are returned. For example, a row with Type -1 is
            // hidden and one with Type 0 is kept.
            return _dataContext.Value.Where(x => x.Type > -1).AsQueryable();
        }

        public Value GetValueById(int Id)
        {
            // Unlike GetValues, there is no Type filter here, so a row with a negative Type is
            // still returned. Returns null if no row matches.
            return _dataContext.Value.Where(x => x.Id == Id).FirstOrDefault();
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

        ~ValueControllers()
        {
            Dispose(false);
        }
    }
}
