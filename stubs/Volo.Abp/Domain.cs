// Stand-in for the ABP Framework (Volo.Abp), written from this project's callers: entities, repositories, local
// entity events, exceptions, settings, the current tenant and the small extensions that the code calls.
using System.Linq.Expressions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Linq;

namespace Volo.Abp
{
    public interface ISoftDelete
    {
        bool IsDeleted { get; set; }
    }

    public class UserFriendlyException(string message, string code = null, string details = null, Exception innerException = null, LogLevel logLevel = LogLevel.Warning)
        : Exception(message, innerException)
    {
        public string Code { get; } = code;
        public string Details { get; } = details;
        public LogLevel LogLevel { get; } = logLevel;
    }
}

namespace Volo.Abp.Authorization
{
    public class AbpAuthorizationException(string message) : Exception(message);
}

namespace Volo.Abp.Domain.Entities
{
    public interface IEntity<TKey>
    {
        TKey Id { get; }
    }

    public abstract class Entity<TKey> : IEntity<TKey>
    {
        /// <summary>
        /// The setter is public, while ABP's Entity&lt;TKey&gt; keeps it protected.
        /// </summary>
        public virtual TKey Id { get; set; }
    }

    public class EntityNotFoundException(string message) : Exception(message);
}

namespace Volo.Abp.Domain.Entities.Events
{
    public class EntityChangedEventData<TEntity>(TEntity entity)
    {
        public TEntity Entity { get; } = entity;
    }

    public class EntityDeletedEventData<TEntity>(TEntity entity) : EntityChangedEventData<TEntity>(entity);
}

namespace Volo.Abp.EventBus
{
    public interface ILocalEventHandler<in TEvent>
    {
        Task HandleEventAsync(TEvent eventData);
    }
}

namespace Volo.Abp.Linq
{
    public interface IAsyncQueryableExecuter
    {
        Task<List<T>> ToListAsync<T>(IQueryable<T> queryable);
        Task<T[]> ToArrayAsync<T>(IQueryable<T> queryable);
    }
}

namespace Volo.Abp.Domain.Repositories
{
    public interface IRepository<TEntity, TKey> where TEntity : class, IEntity<TKey>
    {
        IAsyncQueryableExecuter AsyncExecuter { get; }
        Task<IQueryable<TEntity>> GetQueryableAsync();
        Task<List<TEntity>> GetListAsync(bool includeDetails = false);

        /// <summary>Throws <see cref="EntityNotFoundException"/> when no entity has the id.</summary>
        Task<TEntity> GetAsync(TKey id, bool includeDetails = true);

        Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> predicate);
        Task<TEntity> InsertAsync(TEntity entity);
        Task<TEntity> UpdateAsync(TEntity entity);
        Task DeleteAsync(TEntity entity);
    }
}

namespace Volo.Abp.Settings
{
    public interface ISettingProvider
    {
        Task<T> GetAsync<T>(string name, T defaultValue = default);
    }

    /// <summary>The value of the configuration key Settings:{name}.</summary>
    public class ConfigurationSettingProvider(IConfiguration configuration) : ISettingProvider, ITransientDependency
    {
        public Task<T> GetAsync<T>(string name, T defaultValue = default) => Task.FromResult(configuration.GetValue("Settings:" + name, defaultValue));
    }
}

namespace Volo.Abp.MultiTenancy
{
    public interface ICurrentTenant
    {
        Guid? Id { get; }
    }

    /// <summary>This back end serves no tenant.</summary>
    public class CurrentTenant : ICurrentTenant, ITransientDependency
    {
        /// <summary>
        /// Always null, so every caller sees the host side; in ABP the id follows the tenant
        /// resolved for the request.
        /// </summary>
        public Guid? Id => null;
    }
}

namespace Volo.Abp.Data
{
    public interface IDataFilter;

    public class DataFilter : IDataFilter, ITransientDependency;
}

namespace System
{
    public static class AbpStringExtensions
    {
        public static bool IsNullOrWhiteSpace(this string str) => string.IsNullOrWhiteSpace(str);
    }
}

namespace System.Linq
{
    public static class AbpQueryableExtensions
    {
        public static IQueryable<T> WhereIf<T>(this IQueryable<T> query, bool condition, Expression<Func<T, bool>> predicate) =>
            condition ? query.Where(predicate) : query;
    }
}
