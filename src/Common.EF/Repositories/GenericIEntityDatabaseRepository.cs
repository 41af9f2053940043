/*
 * Specializes the generic repository for entities with a Guid ID, so Update matches an existing
 * row by ID or otherwise adds it.
 */
using System.Data.Entity;
using System.Data.Entity.Migrations;

namespace Common.EF.Repositories
{
    public class GenericIEntityDatabaseRepository<TContext, TEntity>
        : GenericNoIDDatabaseRepository<TContext, TEntity>
        where TContext : DbContext, new()
        where TEntity : class, IEntity
    {
        public override void Update(TEntity entity)
        {
            Entities.AddOrUpdate(x => x.ID, entity);
        }
    }
}
