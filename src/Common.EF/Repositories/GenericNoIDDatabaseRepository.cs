/*
 * Wraps one DbContext per repository, created with the instance and released by Dispose, and works
 * on that context's DbSet for TEntity. Queries return IQueryable results with optional Include
 * paths added; they are not run until enumerated, so the context must still be alive then. Insert
 * saves at once, while Delete and Update only change tracked state until Save is called. A
 * validation failure while saving is rethrown as a plain Exception carrying the first error
 * message.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Linq.Expressions;

namespace Common.EF.Repositories
{
    public class GenericNoIDDatabaseRepository<TContext, TEntity>
        : IDatabaseRepository<TEntity>, IDisposable
        where TContext : DbContext, new()
        where TEntity : class
    {
        /// <summary>
        /// Shared by every method, so tracked deletes and updates accumulate until Save or the next
        /// Insert writes them.
        /// </summary>
        private readonly TContext _context = new TContext();

        protected DbSet<TEntity> Entities => _context.Set<TEntity>();

        public void Delete(TEntity entity)
        {
            Entities.Remove(entity);
        }

        public IEnumerable<TEntity> GetAll(string[] includePathsToEagerLoad = null)
        {
            IQueryable<TEntity> query = Entities;

            query = AddEagerLoadingQueryPaths(includePathsToEagerLoad, query);

            // Returned unexecuted; enumerating after Dispose fails because the query still depends
            // on the context.
            return query;
        }
        public IEnumerable<TEntity> GetBy(Expression<Func<TEntity, bool>> predicate, string[] includePathsToEagerLoad = null)
        {
            IQueryable<TEntity> query = Entities.Where(predicate);

            query = AddEagerLoadingQueryPaths(includePathsToEagerLoad, query);

            return query;
        }
        public void Insert(TEntity entity)
        {
            try
            {
                Entities.Add(entity);
                _context.SaveChanges();
            }
            catch (DbEntityValidationException ex)
            {
                // Takes the first invalid entity and its first error; if none exists, the bare
                // throw rethrows the original exception with its stack intact.
                var firstEntityValidationResult = ex.EntityValidationErrors.FirstOrDefault(e => !e.IsValid);
                var firstEntityValidationError = firstEntityValidationResult?.ValidationErrors.FirstOrDefault();
                if (firstEntityValidationError != null)
                    throw new Exception(firstEntityValidationError.ErrorMessage);
                throw;
            }
        }

        public void Save()
        {
            try
            {
                _context.SaveChanges();
            }
            catch (DbEntityValidationException ex)
            {
                var firstEntityValidationResult = ex.EntityValidationErrors.FirstOrDefault(e => !e.IsValid);
                var firstEntityValidationError = firstEntityValidationResult?.ValidationErrors.FirstOrDefault();
                if (firstEntityValidationError != null)
                    throw new Exception(firstEntityValidationError.ErrorMessage);
                throw;
            }
        }
        public IEnumerable<TResult> SelectDistinct<TResult>(Expression<Func<TEntity, TResult>> selector, string[] includePathsToEagerLoad = null)
        {
            // Include paths are applied to the projected query, so they refer to TResult rather
            // than TEntity.
            IQueryable<TResult> query = Entities.Select(selector).Distinct();

            query = AddEagerLoadingQueryPaths(includePathsToEagerLoad, query);

            return query;
        }
        public virtual void Update(TEntity entity)
        {
            // Attaches the entity if it is untracked and marks every property modified, so the
            // next save writes the whole row.
            _context.Entry(entity).State = EntityState.Modified;
        }

        public void Dispose()
        {
            _context.Dispose();
        }

        private static IQueryable<TResult> AddEagerLoadingQueryPaths<TResult>(string[] includePathsToEagerLoad, IQueryable<TResult> query)
        {
            // A null array means no eager loading; each path adds one Include, e.g. {"Orders",
            // "Orders.Lines"} adds two.
            if (includePathsToEagerLoad != null)
            {
                foreach (var pathToEagerLoad in includePathsToEagerLoad)
                {
                    query = query.Include(pathToEagerLoad);
                }
            }

            return query;
        }
    }
}
