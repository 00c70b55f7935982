/*
 * Entity Framework data access for Tree nodes over a ClientDataContext passed in by the caller. It
 * offers two update paths: one attaches directly, and one first detaches a tracked copy with the
 * same key. It also has a lookup for the highest Id. Every write saves immediately, and Dispose
 * disposes the context as well.
 */
using Database.Contexts;
using Domain.Client;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Database.Controllers.Client
{
    public class TreeControllers : IDisposable
    {
        private ClientDataContext _dataContext;

        public TreeControllers(ClientDataContext dataContext)
        {
            _dataContext = dataContext;
        }

        private bool disposed;

        public void AddTree(List<Tree> trees)
        {
            _dataContext.Tree.AddRange(trees);
            _dataContext.SaveChanges();
        }

        /// <summary>
        /// The key is generated by the database and read back after SaveChanges.
        /// </summary>
        public int AddTree(Tree tree)
        {
            _dataContext.Tree.Add(tree);
            _dataContext.SaveChanges();
            return tree.Id;
        }

        public void RemoveTree(Tree tree)
        {
            // EF deletes only this row. The schema's ON DELETE CASCADE then removes rows that
            // reference it, on connections that enable foreign keys.
            _dataContext.Tree.Remove(tree);
            _dataContext.SaveChanges();
        }

        public void RemoveTree(List<Tree> trees)
        {
            _dataContext.Tree.RemoveRange(trees);
            _dataContext.SaveChanges();
        }

        public void UpdateTree(Tree tree)
        {
            _dataContext.Tree.Attach(tree);
            _dataContext.Entry(tree).State = EntityState.Modified;
            _dataContext.SaveChanges();
        }

        /// <summary>
        /// Unlike UpdateTree, this first searches the Tree instances already tracked in memory,
        /// without a query. If one shares the Id, it is detached so the passed instance can be
        /// marked Modified without a key conflict.
        /// </summary>
        public void UpdateTreeAnotherWay(Tree tree)
        {
            var local = _dataContext.Set<Tree>()
                        .Local
                        .FirstOrDefault(f => f.Id == tree.Id);
            if (local != null)
            {
                _dataContext.Entry(local).State = EntityState.Detached;
            }
            _dataContext.Entry(tree).State = EntityState.Modified;
            _dataContext.SaveChanges();
        }

        public IQueryable<Tree> GetTrees()
        {
            return _dataContext.Tree.AsQueryable();
        }

        /// <summary>
        /// Id is nullable, but a null value matches no row because every key is an integer, so null
        /// is returned.
        /// </summary>
        public Tree GetTreeById(int? Id)
        {
            return _dataContext.Tree.Where(x => x.Id == Id).FirstOrDefault();
        }

        public int GetLastTreeId()
        {
            // Sorting by Id in descending order and taking the first gives the highest Id. For
            // example, Ids 3, 7 and 5 give 7, and an empty table gives 0.
            var tree = _dataContext.Tree.OrderByDescending(x => x.Id).FirstOrDefault();
            return tree == null ? 0 : tree.Id;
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

        ~TreeControllers()
        {
            Dispose(false);
        }
    }
}
