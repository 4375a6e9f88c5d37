// Stand-in for the ABP Framework (Volo.Abp), written from this project's callers: application services, the CRUD
// base services with their policy checks, and the DTOs they use.
using System.Linq.Dynamic.Core;
using Microsoft.Extensions.Configuration;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.Application.Dtos
{
    public class EntityDto<TKey>
    {
        public TKey Id { get; set; }
    }

    public class PagedAndSortedResultRequestDto
    {
        public int SkipCount { get; set; }
        public int MaxResultCount { get; set; } = 10;
        public string Sorting { get; set; }
    }

    public class ListResultDto<T>
    {
        public ListResultDto()
        {
        }

        public ListResultDto(IReadOnlyList<T> items)
        {
            Items = items;
        }

        public IReadOnlyList<T> Items { get; set; } = [];
    }

    public class PagedResultDto<T> : ListResultDto<T>
    {
        public PagedResultDto()
        {
        }

        public PagedResultDto(long totalCount, IReadOnlyList<T> items) : base(items)
        {
            TotalCount = totalCount;
        }

        public long TotalCount { get; set; }
    }
}

namespace Volo.Abp.Application.Services
{
    public interface IApplicationService;

    public abstract class ApplicationService : IApplicationService
    {
        public IServiceProvider LazyServiceProvider { get; set; }
        protected Type LocalizationResource { get; set; }
        protected Type ObjectMapperContext { get; set; }
        protected IObjectMapper ObjectMapper => LazyServiceProvider.GetRequiredService<IObjectMapper>();
        protected ICurrentTenant CurrentTenant => LazyServiceProvider.GetRequiredService<ICurrentTenant>();

        /// <summary>A policy is granted when the configuration key Permissions:{policyName} is true; an unset name is not checked.</summary>
        protected Task CheckPolicyAsync(string policyName)
        {
            // Grants come from configuration and hold for every caller alike, unlike ABP, which
            // checks the policy for the current user through the ASP.NET Core authorization
            // service.
            if (!string.IsNullOrEmpty(policyName) && !LazyServiceProvider.GetRequiredService<IConfiguration>().GetValue<bool>("Permissions:" + policyName))
                throw new AbpAuthorizationException($"Authorization failed! Given policy has not granted: {policyName}");
            return Task.CompletedTask;
        }
    }

    public abstract class ReadOnlyAppService<TEntity, TEntityDto, TKey, TGetListInput>(IRepository<TEntity, TKey> repository)
        : ApplicationService where TEntity : class, IEntity<TKey>
    {
        protected IRepository<TEntity, TKey> Repository { get; } = repository;
        protected virtual string GetPolicyName { get; set; }
        protected virtual string GetListPolicyName { get; set; }

        public virtual async Task<TEntityDto> GetAsync(TKey id)
        {
            await CheckPolicyAsync(GetPolicyName);
            return await MapToGetOutputDtoAsync(await Repository.GetAsync(id));
        }

        public virtual async Task<PagedResultDto<TEntityDto>> GetListAsync(TGetListInput input)
        {
            await CheckPolicyAsync(GetListPolicyName);
            var query = await CreateFilteredQueryAsync(input);
            var totalCount = query.Count();
            query = ApplySorting(query, input);
            if (input is PagedAndSortedResultRequestDto paged)
                query = query.Skip(paged.SkipCount).Take(paged.MaxResultCount);
            return new PagedResultDto<TEntityDto>(totalCount, await MapToGetListOutputDtosAsync(query.ToList()));
        }

        protected virtual Task<IQueryable<TEntity>> CreateFilteredQueryAsync(TGetListInput input) => Repository.GetQueryableAsync();

        protected virtual IQueryable<TEntity> ApplySorting(IQueryable<TEntity> query, TGetListInput input) =>
            input is PagedAndSortedResultRequestDto { Sorting.Length: > 0 } sorted ? query.OrderBy(sorted.Sorting) : ApplyDefaultSorting(query);

        protected virtual IQueryable<TEntity> ApplyDefaultSorting(IQueryable<TEntity> query) => query.OrderBy("Id");

        protected virtual Task<TEntityDto> MapToGetOutputDtoAsync(TEntity entity) => Task.FromResult(ObjectMapper.Map<TEntity, TEntityDto>(entity));

        protected virtual Task<TEntityDto> MapToGetListOutputDtoAsync(TEntity entity) => MapToGetOutputDtoAsync(entity);

        protected virtual async Task<List<TEntityDto>> MapToGetListOutputDtosAsync(List<TEntity> entities)
        {
            var dtos = new List<TEntityDto>();
            foreach (var entity in entities)
                dtos.Add(await MapToGetListOutputDtoAsync(entity));
            return dtos;
        }
    }

    public abstract class CrudAppService<TEntity, TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput>(IRepository<TEntity, TKey> repository)
        : ReadOnlyAppService<TEntity, TEntityDto, TKey, TGetListInput>(repository) where TEntity : class, IEntity<TKey>
    {
        protected virtual string CreatePolicyName { get; set; }
        protected virtual string UpdatePolicyName { get; set; }
        protected virtual string DeletePolicyName { get; set; }

        public virtual async Task<TEntityDto> CreateAsync(TCreateInput input)
        {
            await CheckPolicyAsync(CreatePolicyName);
            // The mapped entity is inserted as mapped, where ABP's CrudAppService first gives it a
            // new Guid id and the current tenant's id.
            return await MapToGetOutputDtoAsync(await Repository.InsertAsync(ObjectMapper.Map<TCreateInput, TEntity>(input)));
        }

        public virtual async Task<TEntityDto> UpdateAsync(TKey id, TUpdateInput input)
        {
            await CheckPolicyAsync(UpdatePolicyName);
            var entity = await Repository.GetAsync(id);
            ObjectMapper.Map(input, entity);
            return await MapToGetOutputDtoAsync(await Repository.UpdateAsync(entity));
        }

        public virtual async Task DeleteAsync(TKey id)
        {
            await CheckPolicyAsync(DeletePolicyName);
            // A missing id throws here through GetAsync, while ABP's CrudAppService deletes by id
            // through the repository, which returns without error when no entity has it.
            await Repository.DeleteAsync(await Repository.GetAsync(id));
        }
    }
}
