/*
 * Provides create, read, update and delete for access-control face devices on top of ABP's
 * CrudAppService, adding three behaviors. Listing can be narrowed to one area. Each listed record
 * is filled in with its area name and face client name, looked up from full lists fetched on every
 * call. Create and update check the device code with the repository before the base implementation
 * runs.
 */
using Zalvotia.Ics.AccessControl.AccessControlClients.Dtos;
using Zalvotia.Ics.Face.Clients;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.AutoMapper;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.AccessControl.AccessControlClients;

public class AccessControlFaceClientAppService(IAccessControlFaceClientRepository repository, AccessControlAreas.IAccessControlAreaRepository areaRepository, Face.Clients.IFaceClientAppService faceClientService) : 
    CrudAppService< AccessControlFaceClient, AccessControlFaceClientDto, Guid, AccessControlClientPagedAndSortedResultRequestDto, CreateUpdateAccessControlFaceClientDto, CreateUpdateAccessControlFaceClientDto>(repository),
    IAccessControlFaceClientAppService
{
    /// <summary>
    /// The base service checks these permission names before running the matching create, update or
    /// delete operation.
    /// </summary>
    protected override string CreatePolicyName { get; set; } = "AccessControl.AccessControlFaceClient.Create";
    protected override string UpdatePolicyName { get; set; } = "AccessControl.AccessControlFaceClient.Update";
    protected override string DeletePolicyName { get; set; } = "AccessControl.AccessControlFaceClient.Delete";

    private readonly IAccessControlFaceClientRepository _repository = repository;
    private readonly AccessControlAreas.IAccessControlAreaRepository _areaRepository = areaRepository;
    private readonly Face.Clients.IFaceClientAppService _faceClientService = faceClientService;

    /// <summary>
    /// Both lookup lists are read once per page, not once per record, and matched in memory. A
    /// record with no matching area or face id keeps that name unset, and if ids repeat, the first
    /// match wins.
    /// </summary>
    protected async override Task<List<AccessControlFaceClientDto>> MapToGetListOutputDtosAsync(List<AccessControlFaceClient> entities)
    {
        var areas = await _areaRepository.GetListAsync();
        var allFaceClients = await _faceClientService.GetAllListAsync();
        var dtos = await base.MapToGetListOutputDtosAsync(entities);
        foreach (var dto in dtos)
        {
            var area = areas.FirstOrDefault(x => x.Id == dto.AreaId);
            if (area != null)
                dto.AreaName = area.Name;
            var faceClient = allFaceClients.Items.FirstOrDefault(x => x.Id == dto.FaceId);
            if (faceClient != null)
                dto.FaceName = faceClient.Name;
        }
        return dtos;
    }
    public async override Task<AccessControlFaceClientDto> CreateAsync(CreateUpdateAccessControlFaceClientDto input)
    {
        // A failed code check stops creation before anything is stored and raises a user-facing
        // exception logged at warning level.
        if (!await _repository.CheckCodeAsync(Guid.Empty, input.Code))
            throw new Volo.Abp.UserFriendlyException($"设备号[{input.Code}]被点用",null,null,null,LogLevel.Warning);
        return await base.CreateAsync(input);
    }

    public async override Task<AccessControlFaceClientDto> UpdateAsync(Guid id, CreateUpdateAccessControlFaceClientDto input)
    {
        // This is the same check as in creation, but it gets the updated record's id instead of
        // the empty id; a failure aborts before the base update runs.
        if (!await _repository.CheckCodeAsync(id, input.Code))
            throw new Volo.Abp.UserFriendlyException($"设备号[{input.Code}]被点用",null,null,null,LogLevel.Warning);
        return await base.UpdateAsync(id, input);
    }

    protected async override Task<IQueryable<AccessControlFaceClient>> CreateFilteredQueryAsync(AccessControlClientPagedAndSortedResultRequestDto input)
    {
        var queryable = await base.CreateFilteredQueryAsync(input);
        // With no area id, the query is not filtered by area; otherwise only records in that area
        // remain.
        queryable = queryable.WhereIf(input.AreaId.HasValue,
                                         x => x.AreaId == input.AreaId);
        return queryable;
    }
}
