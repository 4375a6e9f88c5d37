/*
 * Lists access records from the past day whose entry device is a registered client, and turns each
 * into a display DTO. GetAllListAsync builds and runs the filtered query, then passes the entities
 * to MapToGetAllListOutputDtosAsync. That method loads clients, employees and vehicles once and
 * matches them in memory to fill in each holder's name and type and the entry client's area.
 * Standard CRUD endpoints come from the CrudAppService base, which receives the same repository.
 */
using AutoMapper.Execution;
using Zalvotia.Ics.AccessControl.AccessControlClients;
using Zalvotia.Ics.AccessControl.Enum;
using Zalvotia.Ics.AccessControl.Records.Dtos;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Zalvotia.Ics.OrganizationUnit.Vehicles;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.AccessControl.Records;
public class AccessCurrentRecordAppService : CrudAppService<AccessCurrentRecord,
    AccessCurrentRecordDto,
    Guid,
    PagedAndSortedResultRequestDto,
    CreateUpdateAccessCurrentRecordDto,
    CreateUpdateAccessCurrentRecordDto>,
    IAccessCurrentRecordAppService
{
    private readonly ILogger<AccessCurrentRecordAppService> _logger;
    private readonly IDataFilter _dataFilter;
    private readonly IAccessCurrentRecordRepository _repository;
    private readonly IAccessControlClientRepository _clientRepository;
    private readonly IEmployeeRepository _employeeRepository;
    private readonly IVehicleRepository _vehicleRepository;

    public AccessCurrentRecordAppService(
        ILogger<AccessCurrentRecordAppService> logger,
        IDataFilter dataFilter,
        IAccessCurrentRecordRepository repository,
        IAccessControlClientRepository clientRepository,
        IEmployeeRepository employeeRepository,
        IVehicleRepository vehicleRepository)
        : base(repository)
    {
        _logger = logger;
        _dataFilter = dataFilter;
        _repository = repository;
        _clientRepository = clientRepository;
        _employeeRepository = employeeRepository;
        _vehicleRepository = vehicleRepository;
    }
    public virtual async Task<List<AccessCurrentRecordAllDto>> GetAllListAsync()
    {

        var clientData= await _clientRepository.GetListAsync();
        var deviceNos = clientData.Select(client=>client.Code).ToArray();
        // Keeps a record only if its InClientNo equals some client's Code and its entry time falls
        // within 24 hours before the current local time. An empty client list therefore yields no
        // records.
        var queryable = (await _repository.GetQueryableAsync()).Where(x=>deviceNos.Contains(x.InClientNo)&& x.InClientTime>DateTime.Now.AddDays(-1));
        var entities = await _repository.AsyncExecuter.ToListAsync(queryable);

        return await MapToGetAllListOutputDtosAsync(entities);
    }

    protected virtual async Task<List<AccessCurrentRecordAllDto>> MapToGetAllListOutputDtosAsync(List<AccessCurrentRecord> entities)
    {
        // Whole lists are loaded up front, so each entity is matched in memory rather than by a
        // query per record.
        var clientList = await _clientRepository.GetListAsync();
        var employeeRes = await _employeeRepository.GetListAsync();
        var vehicleRes= await _vehicleRepository.GetListAsync();

        // The second OrderBy re-sorts the whole list, so rows end up grouped by Direction. Because
        // LINQ's OrderBy is stable, rows with the same Direction keep the newest-first
        // InClientTime order.
        return entities
            .Select( entity=> {
                var dto= ObjectMapper.Map<AccessCurrentRecord,AccessCurrentRecordAllDto>(entity);
                // The stored type stays only if neither the employee lookup nor the vehicle lookup
                // below matches.
                dto.BrushType = entity.BrushType;

                // Employees are checked first, so a code that exists as both an employee and a
                // vehicle resolves to Personnel.
                var employee=employeeRes.FirstOrDefault(x=>x.Code==entity.BrushNo);
                if (employee != null)
                {
                    dto.BrushName = employee.Name;
                    dto.BrushType = AccessControlBrushTypeEnum.Personnel;
                }
                else
                {
                    var vehicle = vehicleRes.FirstOrDefault(x => x.Code == entity.BrushNo);
                    if (vehicle != null)
                    {
                        dto.BrushName = vehicle.Name;
                        dto.BrushType = AccessControlBrushTypeEnum.Vehicle;
                    }
                }

                // When neither lookup matched and the stored type is neither value, the prefix
                // decides. For example, BrushNo "RY123" becomes Personnel and any other value
                // becomes Vehicle.
                if (dto.BrushType != AccessControlBrushTypeEnum.Personnel && dto.BrushType != AccessControlBrushTypeEnum.Vehicle)
                {
                    if (dto.BrushNo.IndexOf("RY") == 0)
                    {
                        dto.BrushType = AccessControlBrushTypeEnum.Personnel;
                    }
                    else
                    {
                        dto.BrushType = AccessControlBrushTypeEnum.Vehicle;
                    }
                }

                // The area comes from the entry client. With no matching client, AreaId keeps
                // whatever the mapper set.
                var client=clientList.FirstOrDefault(x => x.Code == dto.InClientNo);
                if (client != null)
                {
                    dto.AreaId = client.AreaId;
                }
                return dto;
            })
            .OrderByDescending(x => x.InClientTime)
            .OrderBy(x => x.Direction)
            .ToList();
    }
}
