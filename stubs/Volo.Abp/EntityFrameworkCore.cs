// Stand-in for the ABP Framework (Volo.Abp), written from this project's callers: the EF Core repository, which saves
// each change, then hands EntityChangedEventData<TEntity> (EntityDeletedEventData<TEntity> for a delete) to the local
// event handlers of that type.
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;
using Volo.Abp.Linq;

namespace Volo.Abp.Domain.Repositories.EntityFrameworkCore
{
    public class EfCoreRepository<TDbContext, TEntity, TKey>(IServiceProvider serviceProvider) : IRepository<TEntity, TKey>, ITransientDependency
        where TDbContext : DbContext where TEntity : class, IEntity<TKey>
    {
        protected IServiceProvider ServiceProvider { get; } = serviceProvider;
        protected TDbContext DbContext => ServiceProvider.GetRequiredService<TDbContext>();
        public IAsyncQueryableExecuter AsyncExecuter { get; } = new EfCoreAsyncQueryableExecuter();

        public Task<IQueryable<TEntity>> GetQueryableAsync() => Task.FromResult<IQueryable<TEntity>>(DbContext.Set<TEntity>());

        public Task<List<TEntity>> GetListAsync(bool includeDetails = false) => DbContext.Set<TEntity>().ToListAsync();

        public async Task<TEntity> GetAsync(TKey id, bool includeDetails = true) => await DbContext.Set<TEntity>().FindAsync(id)
            ?? throw new EntityNotFoundException($"There is no such an entity. Entity type: {typeof(TEntity).FullName}, id: {id}");

        public Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> predicate) => DbContext.Set<TEntity>().FirstOrDefaultAsync(predicate);

        /// <summary>
        /// Saves at once and runs the local handlers before returning, while ABP's repository saves
        /// with the unit of work unless autoSave is set.
        /// </summary>
        public Task<TEntity> InsertAsync(TEntity entity) => SaveAsync(DbContext.Add(entity).Entity);

        public Task<TEntity> UpdateAsync(TEntity entity) => SaveAsync(DbContext.Update(entity).Entity);

        /// <summary>An <see cref="ISoftDelete"/> entity is marked deleted, not removed.</summary>
        public Task DeleteAsync(TEntity entity)
        {
            if (entity is ISoftDelete softDelete)
                softDelete.IsDeleted = true;
            else
                DbContext.Remove(entity);
            return SaveAsync(entity, new EntityDeletedEventData<TEntity>(entity));
        }

        protected async Task<TEntity> SaveAsync(TEntity entity, EntityChangedEventData<TEntity> eventData = null)
        {
            await DbContext.SaveChangesAsync();
            foreach (var handler in ServiceProvider.GetServices<ILocalEventHandler<EntityChangedEventData<TEntity>>>())
                await handler.HandleEventAsync(eventData ?? new EntityChangedEventData<TEntity>(entity));
            return entity;
        }
    }

    public class EfCoreAsyncQueryableExecuter : IAsyncQueryableExecuter
    {
        public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable) => EntityFrameworkQueryableExtensions.ToListAsync(queryable);

        public Task<T[]> ToArrayAsync<T>(IQueryable<T> queryable) => EntityFrameworkQueryableExtensions.ToArrayAsync(queryable);
    }
}
