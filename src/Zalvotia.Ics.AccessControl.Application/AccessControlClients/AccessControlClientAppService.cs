/*
 * Serves create, read, update, delete and list operations for access control clients keyed by
 * Guid, on top of the framework's generic CRUD service. Create, update and delete are guarded by
 * the permission names set below. Every list result goes through one mapping step that fills each
 * client's area name from the area repository. Paged queries can be filtered by area, and a
 * request to sort by area name is turned into a sort on the area id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.AccessControl.AccessControlClients.Dtos;
using Zalvotia.Ics.AccessControl.AccessControlAreas;
using Volo.Abp.Application.Services;
using Volo.Abp.Application.Dtos;

namespace Zalvotia.Ics.AccessControl.AccessControlClients;

public class AccessControlClientAppService(
    IAccessControlClientRepository repository,
    IAccessControlAreaRepository areaRepository) : CrudAppService<
        AccessControlClient,
        AccessControlClientDto,
        Guid,
        AccessControlClientPagedAndSortedResultRequestDto,
        CreateUpdateAccessControlClientDto,
        CreateUpdateAccessControlClientDto>(repository), IAccessControlClientAppService
{
    private readonly IAccessControlClientRepository _repository = repository;
    private readonly IAccessControlAreaRepository _areaRepository = areaRepository;

    protected override string CreatePolicyName { get; set; } = "AccessControl.AccessControlClient.Create";
    protected override string UpdatePolicyName { get; set; } = "AccessControl.AccessControlClient.Update";
    protected override string DeletePolicyName { get; set; } = "AccessControl.AccessControlClient.Delete";

    /// <summary>
    /// Returns every client without paging, with area names filled in by the mapping override
    /// below.
    /// </summary>
    public async Task<List<AccessControlClientDto>> GetAllListAsync()
    {
        var entities = await _repository.GetListAsync();
        return await MapToGetListOutputDtosAsync(entities);
    }

    // Map entities and set AreaName
    protected override async Task<List<AccessControlClientDto>> MapToGetListOutputDtosAsync(List<AccessControlClient> entities)
    {
        // All areas are loaded once per call so each client's area is found in memory; this load
        // happens even when the client list is empty.
        var areas = await _areaRepository.GetListAsync();
        var dtos = await base.MapToGetListOutputDtosAsync(entities);
        foreach (var dto in dtos)
        {
            // A client with an empty AreaId, or one whose id matches no area, keeps whatever
            // AreaName the base mapping produced.
            if (dto.AreaId != Guid.Empty)
            {
                var area = areas.FirstOrDefault(x => x.Id == dto.AreaId);
                if (area != null)
                {
                    dto.AreaName = area.Name;
                }
            }
        }
        return dtos;
    }

    // Sorting by area name
    protected override IQueryable<AccessControlClient> ApplySorting(IQueryable<AccessControlClient> query, AccessControlClientPagedAndSortedResultRequestDto input)
    {
        if (!string.IsNullOrEmpty(input.Sorting) && input.Sorting.Split(' ').Length > 0)
        {
            var sortParts = input.Sorting.Split(' ');
            // The match is exact and case-sensitive. It rewrites input.Sorting in place: "areaName
            // desc" becomes "areaId desc" and "areaName" becomes "areaId", so rows are ordered by
            // area id, not by area name text.
            if (sortParts[0] == "areaName")
            {
                input.Sorting = sortParts.Length > 1 ? $"areaId {sortParts[1]}" : "areaId";
            }
        }
        return base.ApplySorting(query, input);
    }

    // Filtering by area
    protected override async Task<IQueryable<AccessControlClient>> CreateFilteredQueryAsync(AccessControlClientPagedAndSortedResultRequestDto input)
    {
        var query = await base.CreateFilteredQueryAsync(input);

        // The condition is added only when AreaId has a value; a null AreaId leaves the query
        // unfiltered.
        query = query.WhereIf(input.AreaId.HasValue,
            x => x.AreaId == input.AreaId);

        return query;
    }
}
