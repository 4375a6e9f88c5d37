/*
 * Exposes create, read, update and delete operations for access-control areas through ABP's
 * CrudAppService, which handles paging, mapping and permission checks, and adds an unpaged list
 * ordered by Index. Paged listing falls back to Index order when the request gives no sorting.
 */
using AutoMapper.Internal.Mappers;
using Zalvotia.Ics.AccessControl.AccessControlAreas.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.AccessControl.AccessControlAreas
{
    /// <summary>
    /// 区域
    /// </summary>
    public class AccessControlAreaAppService : CrudAppService<AccessControlArea, AccessControlAreaDto, Guid,
        PagedAndSortedResultRequestDto,
        CreateUpdateAccessControlAreaDto, CreateUpdateAccessControlAreaDto>, IAccessControlAreaAppService
    {
        private readonly IAccessControlAreaRepository _repository;
        /// <summary>
        /// Permission names the base class checks before create, update and delete respectively.
        /// </summary>
        protected override string CreatePolicyName { get; set; } = "AccessControl.AccessControlArea.Create";
        protected override string UpdatePolicyName { get; set; } = "AccessControl.AccessControlArea.Update";
        protected override string DeletePolicyName { get; set; } = "AccessControl.AccessControlArea.Delete";
        public AccessControlAreaAppService(IAccessControlAreaRepository repository) : base(repository)
        {
            _repository = repository;
        }
        protected override IQueryable<AccessControlArea> ApplyDefaultSorting(IQueryable<AccessControlArea> query)
        {
            // The OrderBy here makes Index the primary sort key.
            return base.ApplyDefaultSorting(query).OrderBy(x => x.Index);
        }
        public virtual async Task<List<AccessControlAreaDto>> GetAllListAsync()
        {
            // Loads every area with no paging or filter, then sorts in memory by Index before
            // mapping to DTOs.
            var entities = await _repository.GetListAsync();
            entities = entities.OrderBy(x => x.Index).ToList();
            return await MapToGetListOutputDtosAsync(entities);

        }

    }
}
