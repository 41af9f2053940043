/*
 * Defines the repository contract: queries with a filter or projection and optional eager-load
 * paths, plus Insert, Delete and Update, with Save to persist pending changes.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Common.EF.Repositories
{
    public interface IDatabaseRepository<T>
        where T : class
    {
        IEnumerable<T> GetAll(string[] includePathsToEagerLoad = null);
        IEnumerable<T> GetBy(Expression<Func<T, bool>> predicate, string[] includePathsToEagerLoad = null);
        IEnumerable<TResult> SelectDistinct<TResult>(Expression<Func<T, TResult>> selector, string[] includePathsToEagerLoad = null);
        void Insert(T entity);
        void Delete(T entity);

        void Update(T entity);
        void Save();
    }
}
