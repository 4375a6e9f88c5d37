/*
 * Serves read access to person entry and exit records, adds new records that arrive from access
 * devices, and supplies data for reports and daily counts. CreateAsync resolves the device and
 * employee, copies their identifiers into the input, and then inserts the record. Paged lists, the
 * Excel report and the filtered query all share SetFilteredQueryAsync for their filters. They also
 * share MapToGetListOutputDtosAsync, which fills in display names from the area, device, employee,
 * department and employee type repositories.
 */
using Zalvotia.Ics.AccessControl.AccessControlAreas;
using Zalvotia.Ics.AccessControl.AccessControlClients;
using Zalvotia.Ics.AccessControl.Records.Dtos;
using Zalvotia.Ics.OrganizationUnit.Departments;
using Zalvotia.Ics.OrganizationUnit.Employees;

using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.AccessControl.Records;

/// <summary>
/// 人员出入记录应用服务
/// </summary>
public class AccessPersonRecordAppService : ReadOnlyAppService<AccessPersonRecord, AccessPersonRecordDto, Guid, AccessPersonRecordPagedAndSortedResultRequestDto>, IAccessPersonRecordAppService
{
    private readonly ILogger<AccessPersonRecordAppService> _logger;
    private readonly IAccessPersonRecordRepository _repository;
    private readonly IAccessControlClientRepository _accessControlClientRepository;
    private readonly IEmployeeRepository _employeeRepository;
    private readonly IAccessControlAreaRepository _accessControlAreaRepository;
    private readonly IDepartmentRepository _departmentRepository;
    private readonly IEmployeeTypeRepository _employeeTypeRepository;
    /// <summary>
    /// The single-record and list permissions use the same name; GetReportListAsync checks the list
    /// name itself because it does not go through the base list method.
    /// </summary>
    protected override string GetPolicyName { get; set; } = "AccessControl.AccessPersonRecord";
    protected override string GetListPolicyName { get; set; } = "AccessControl.AccessPersonRecord";

    public AccessPersonRecordAppService(ILogger<AccessPersonRecordAppService> logger, IAccessPersonRecordRepository repository
        , IAccessControlClientRepository accessControlClientRepository
        , IEmployeeRepository employeeRepository
        , IAccessControlAreaRepository accessControlAreaRepository
        , IDepartmentRepository departmentRepository
        , IEmployeeTypeRepository employeeTypeRepository) : base(repository)
    {
        _logger = logger;
        _repository = repository;
        _accessControlClientRepository = accessControlClientRepository;
        _employeeRepository = employeeRepository;
        _accessControlAreaRepository = accessControlAreaRepository;
        _departmentRepository = departmentRepository;
        _employeeTypeRepository = employeeTypeRepository;
    }

    public async virtual Task<AccessPersonRecordDto> CreateAsync(CreateUpdateAccessPersonRecordDto input)
    {
        _logger.LogInformation($"[AccessPersonRecordAppService.CreateAsync]");
        //过滤设备号
        var client = await _accessControlClientRepository.GetAsync(input.DeviceNo);
        // An unknown device number is logged and gives null, not an exception, so callers must
        // handle a null result.
        if (client == null)
        {
            _logger.LogInformation($"[IAccessControlClientRepository.CreateAsync]设备号不存在：{input.DeviceNo}");
            return null;
        }
        // The employee code is looked up inside the tenant that owns the device, so the same code
        // in another tenant is not matched.
        var employee = await _employeeRepository.GetAsync(client.TenantId, input.EmployeeCode);
        //过滤员工编号
        if (employee == null)
        {
            _logger.LogInformation($"[AccessPersonRecordAppService.CreateAsync]人员编号不存在：{input.EmployeeCode}");
            return null;
        }
        // Any tenant, client, area, direction or employee values sent by the caller are
        // overwritten with the values from the device and employee.
        input.TenantId = client.TenantId;
        input.ClientId = client.Id;
        input.AreaId = client.AreaId;
        input.Direction = client.Direction;
        input.EmployeeId = employee.Id;

        var model = ObjectMapper.Map<CreateUpdateAccessPersonRecordDto, AccessPersonRecord>(input);
        model = await _repository.InsertAsync(model);
        return await MapToGetOutputDtoAsync(model); 
    }
    /// <summary>
    /// 获取列表数据，解析名称
    /// </summary>
    /// <param name="entities"></param>
    /// <returns></returns>
    protected override async Task<List<AccessPersonRecordDto>> MapToGetListOutputDtosAsync(List<AccessPersonRecord> entities)
    {
        // The name lookups below run only when the page is not empty, so an empty result makes no
        // extra repository calls.
        var list= await base.MapToGetListOutputDtosAsync(entities);
        if (list.Count > 0)
        {
            //区域
            var areas = await _accessControlAreaRepository.GetListAsync() ?? new List<AccessControlArea>();
            //设备
            var clients = await _accessControlClientRepository.GetListAsync() ?? new List<AccessControlClient>();
            //人员
            var employees = await _employeeRepository.GetListAsync() ?? new List<Employee>();
            //部门
            var departments = await _departmentRepository.GetListAsync() ?? new List<Department>();
            //人员类型
            var employeeTypes = await _employeeTypeRepository.GetListAsync() ?? new List<EmployeeType>();

            foreach (var dto in list)
            {
                //区域
                var area = areas.FirstOrDefault(x => x.Id == dto.AreaId);
                if (area != null)
                {
                    dto.AreaName = area.Name;
                }
                //设备控制器
                var client = clients.FirstOrDefault(x => x.Id == dto.ClientId);
                if (client != null)
                {
                    dto.ClientName = client.Name;
                }
                //人员
                var employee = employees.FirstOrDefault(x => x.Id == dto.EmployeeId);
                // Department and type names depend on the employee, so they stay unset when the
                // employee id has no match.
                if (employee != null)
                {
                    dto.EmployeeName = employee.Name;
                    //部门
                    var department = departments.FirstOrDefault(x => x.Id == employee.DepartmentId);
                    if (department != null)
                    {
                        dto.DepartmentName = department.Name;
                    }
                    //人员类型
                    var employeeType = employeeTypes.FirstOrDefault(x => x.Id == employee.TypeId);
                    if (employeeType != null)
                    {
                        dto.TypeName = employeeType.Name;
                    }
                }
            }
        }         
        return list;
    }

    /// <summary>
    /// 默认排序
    /// </summary>
    /// <param name="query"></param>
    /// <returns></returns>
    protected override IQueryable<AccessPersonRecord> ApplyDefaultSorting(IQueryable<AccessPersonRecord> query)
    {
        // Newest records come first whenever the request gives no sort order.
        return query.OrderByDescending(x => x.RecordTime);
    }
    protected override async Task<IQueryable<AccessPersonRecord>> CreateFilteredQueryAsync(AccessPersonRecordPagedAndSortedResultRequestDto input)
    {
        // The base filters run first, and then the filters shared with the Excel report are added.
        var query = await base.CreateFilteredQueryAsync(input);
        query = await SetFilteredQueryAsync(query, input);
        return query;
    }

    protected virtual async Task<IQueryable<AccessPersonRecord>> SetFilteredQueryAsync(IQueryable<AccessPersonRecord> query, IAccessPersonRecordExportExcelDto input)
    {
        // DateTime.MinValue and Guid.Empty mean the filter was not given. The end bound adds one
        // day, so an EndDate at midnight also takes in records from that whole day, up to and
        // including midnight of the next day.
        query = query
            .WhereIf(input.BeginDate > DateTime.MinValue, x => x.RecordTime >= input.BeginDate)
            .WhereIf(input.EndDate > DateTime.MinValue, x => x.RecordTime <= input.EndDate.AddDays(1))
            .WhereIf(input.AreaId != Guid.Empty, x => x.AreaId == input.AreaId);

        // The department and type filters are turned into a list of employee ids held in memory.
        // If no employee matches, the array is empty and no records are returned.
        if (input.DepartmentId!=Guid.Empty||input.EmployeeTypeId!=Guid.Empty)
        {
            //部门
            List<Employee> employees = (await _employeeRepository.GetQueryableAsync())
            .WhereIf(input.DepartmentId != Guid.Empty, x => x.DepartmentId == input.DepartmentId)
            .WhereIf(input.EmployeeTypeId != Guid.Empty, x => x.TypeId == input.EmployeeTypeId)
            .ToList();
            var employeeIds = employees.Select(item => item.Id).ToArray();
            query = query.Where(x => employeeIds.Contains(x.EmployeeId));
        }
        return query;
    }
    /// <summary>
    /// 获取导出Excel数据集
    /// </summary>
    public virtual async Task<List<AccessPersonRecordDto>> GetReportListAsync(AccessPersonRecordExportExcelDto input)
    {
        // The policy is checked here by hand because this method builds its query directly from
        // the repository.
        await CheckPolicyAsync(GetListPolicyName);
        var query = await _repository.GetQueryableAsync();
        query = await SetFilteredQueryAsync(query, input);
        query = ApplyDefaultSorting(query);
        // Every matching record is loaded with no paging, so the report size depends only on the
        // filters.
        var entities = query.ToList();
        return await MapToGetListOutputDtosAsync(entities);
    }
    /// <summary>
    /// 获取今日数量
    /// </summary>
    /// <returns></returns>
    public virtual async Task<AccessPersonRecordCountDto> GetTodayCountAsync(Guid areaId)
    {
        var queryable = await _repository.GetQueryableAsync();
        // Only records for the given area after local midnight today are counted. The strict
        // comparison leaves out a record stamped exactly at midnight.
        queryable = queryable.Where(x => x.AreaId == areaId && x.RecordTime > DateTime.Today);
        var model = new AccessPersonRecordCountDto
        {
            InCount = queryable.Count(x => x.Direction == ClientRecordDirection.In),
            OutCount = queryable.Count(x => x.Direction == ClientRecordDirection.Out)
        };
        return model;
    }
}
