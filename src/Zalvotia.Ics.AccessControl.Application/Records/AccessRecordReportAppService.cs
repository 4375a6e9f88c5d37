/*
 * Builds a per-vehicle report of how many distinct calendar days each vehicle's code appears as a
 * brush number in access records. All vehicles are loaded and mapped to DTOs, with type and
 * department names filled from full lists. One grouped record query then yields day counts, which
 * are matched back to vehicles by code in memory. Vehicles with no records keep a zero count and
 * an empty last record.
 */
using Zalvotia.Ics.AccessControl.Records.Dtos;
using Zalvotia.Ics.OrganizationUnit.Departments;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Zalvotia.Ics.OrganizationUnit.Vehicles;
using Zalvotia.Ics.OrganizationUnit.Vehicles.Dtos;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.AccessControl.Records;

public class AccessRecordReportAppService : AccessControlAppService, IAccessRecordReportAppService
{
    #region 属性 ==================================================================================================

    /// <summary>
    /// Each repository is resolved from the lazy service provider on each property access.
    /// </summary>
    protected IVehicleRepository VehicleRepository => LazyServiceProvider.GetRequiredService<IVehicleRepository>();
    protected IDepartmentRepository DepartmentRepository => LazyServiceProvider.GetRequiredService<IDepartmentRepository>();
    protected IEmployeeTypeRepository EmployeeTypeRepository => LazyServiceProvider.GetRequiredService<IEmployeeTypeRepository>();

    #endregion

    #region 接口实现 ==============================================================================================

    protected IAccessRecordRepository RecordRepository => LazyServiceProvider.GetRequiredService<IAccessRecordRepository>();

    /// <summary>
    /// 获取车辆记录天数统计
    /// </summary>
    /// <returns></returns>
    public virtual async Task<ListResultDto<VehicleDayCountReportDto>> GetVehicleReportListAsync()
    {
        // 获取车辆列表
        var vehicles = await VehicleRepository.GetListAsync();
        var vehicleDtos = await MapToGetListOutputDtosAsync(vehicles);
        var vehicleReportDtos = vehicleDtos.Select(vehicle => new VehicleDayCountReportDto() { Vehicle = vehicle, DayCount = 0, LastRecord = new AccessPersonRecordDto() }).ToList();

        // 获取记录查询
        var query = await RecordRepository.GetQueryableAsync();
        // 组合查询
        var subQuery = query.GroupBy(x => new { x.BrushNo, x.ClientTime.Year, x.ClientTime.Month, x.ClientTime.Day }).Select(g => new { g.Key.BrushNo, g.Key.Year, g.Key.Month, g.Key.Day, Count = g.Count() }).GroupBy(x => x.BrushNo).Select(g => new { BrushNo = g.Key, DayCount = g.Count() });
        // The first grouping on brush number plus ClientTime year, month and day merges same-day
        // records. The second grouping counts those days per brush number. For example, three
        // records on Monday and one on Tuesday give DayCount 2.
        var listCounts = await RecordRepository.AsyncExecuter.ToListAsync(subQuery);

        // 关联扫描次数
        foreach (var dto in vehicleReportDtos)
        {
            // 关联查询次数
            var entity = listCounts.FirstOrDefault(x => x.BrushNo == dto.Vehicle.Code);
            // After grouping, each brush number appears once, so at most one entry matches.
            // Vehicles without a match keep DayCount 0.
            if (entity != null)
            {
                dto.DayCount = entity.DayCount;
            }

        }

        // Every loaded vehicle is returned, including those with zero days.
        return new ListResultDto<VehicleDayCountReportDto>(vehicleReportDtos);
    }

    #endregion

    #region 事件重写 ==============================================================================================

    /// <summary>
    /// Names are resolved against whole lists loaded once rather than queried per vehicle. Each
    /// lookup is then a linear scan.
    /// </summary>
    protected virtual async Task<List<VehicleDto>> MapToGetListOutputDtosAsync(List<Vehicle> entities)
    {
        var employeeTypeList = await EmployeeTypeRepository.GetListAsync();   // 人员类型档案
        var departmentList = await DepartmentRepository.GetListAsync();       // 机构档案

        var dtos = ObjectMapper.Map<List<Vehicle>, List<VehicleDto>>(entities);
        foreach (var dto in dtos)
        {
            // 关联字段
            if (dto.TypeId != Guid.Empty)
            {
                // An empty TypeId skips the lookup. An id with no matching type leaves TypeName as
                // mapped.
                var entity = employeeTypeList.FirstOrDefault(x => x.Id == dto.TypeId);
                if (entity != null) dto.TypeName = entity.Name;
            }
            if (dto.DepartmentId != Guid.Empty)
            {
                // Same rule as types: an empty or unmatched DepartmentId leaves DepartmentName as
                // mapped.
                var entity = departmentList.FirstOrDefault(x => x.Id == dto.DepartmentId);
                if (entity != null) dto.DepartmentName = entity.Name;
            }
        }
        return dtos;
    }

    #endregion


}
