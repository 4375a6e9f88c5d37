/*
 * Serves read-only, paged queries over access records and copies every record into person records.
 * Listing runs through the base service: CreateFilteredQueryAsync narrows the query by the
 * request's filters, the base class pages and sorts it, and MapToGetListOutputDtosAsync then fills
 * display names on the resulting DTOs from clients, vehicles, areas, employee types and
 * departments. TranAllAsync reads all records and hands each to the injected person-record
 * service, counting non-null results. The injected repositories are shared by these methods.
 */
using Zalvotia.Ics.AccessControl.Records.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zalvotia.Ics.AccessControl.AccessControlClients;
using Zalvotia.Ics.AccessControl.AccessControlAreas;
using Zalvotia.Ics.AccessControl.AccessControlClients.Dtos;
using Volo.Abp.Application.Dtos;
using Zalvotia.Ics.AccessControl.Enum;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.OrganizationUnit.Vehicles;
using Zalvotia.Ics.AccessControl.Records;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Zalvotia.Ics.OrganizationUnit.Departments;
using System.Linq.Dynamic.Core;


namespace Zalvotia.Ics.AccessControl.Records
{
    public class AccessRecordAppService :ReadOnlyAppService<AccessRecord,AccessRecordDto,Guid,AccessRecordPagedAndSortedResultRequestDto >, IAccessRecordAppService
    {
        private readonly IAccessRecordRepository _repository;

        private readonly IAccessControlClientRepository _clientRepository;

        private readonly IEmployeeRepository _employeeRepository;

        private readonly IEmployeeTypeRepository _employeeTypeRepository;

        private readonly IVehicleRepository _vehicleRepository;

        private readonly IDepartmentRepository _departmentRepository;

        private readonly IAccessControlAreaRepository _accessControlAreaRepository;

        /// <summary>
        /// Target of TranAllAsync; each access record is passed to its CreateAsync.
        /// </summary>
        private readonly IAccessPersonRecordAppService _accessPersonRecordAppService;


        public AccessRecordAppService(IAccessRecordRepository repository,
            IAccessControlClientRepository clientRepository, IEmployeeRepository employeeRepository, IEmployeeTypeRepository employeeTypeRepository, IVehicleRepository vehicleRepository, IDepartmentRepository departmentRepository, IAccessControlAreaRepository accessControlAreaRepository, IAccessPersonRecordAppService accessPersonRecordAppService) : base(repository)
        {
            _repository = repository;
            _clientRepository = clientRepository;
            _employeeRepository = employeeRepository;
            _employeeTypeRepository = employeeTypeRepository;
            _vehicleRepository = vehicleRepository;
            _departmentRepository = departmentRepository;
            _accessControlAreaRepository = accessControlAreaRepository;
            _accessPersonRecordAppService = accessPersonRecordAppService;

        }

        /// <summary>
        /// Adds nothing to the base listing; filtering and name lookups happen in the overridden
        /// hooks below.
        /// </summary>
        public override async Task<PagedResultDto<AccessRecordDto>> GetListAsync(AccessRecordPagedAndSortedResultRequestDto input)
        {

            return await base.GetListAsync(input);
        }
        protected override async Task<List<AccessRecordDto>> MapToGetListOutputDtosAsync(List<AccessRecord> entities)
        {

            // The base mapping first turns entities into DTOs, so the steps below only fill extra
            // name fields.
            var dtos = await base.MapToGetListOutputDtosAsync(entities);

            // 批量加载关联数据，避免N+1查询
            var clients = await _clientRepository.GetListAsync();
            // These lists are loaded whole, regardless of page size, so each match below is an
            // in-memory search over the full table.
            var employees = await _employeeRepository.GetListAsync();
            var employeeTypes = await _employeeTypeRepository.GetListAsync();
            var vehicles = await _vehicleRepository.GetListAsync();
            var areas = await _accessControlAreaRepository.GetListAsync();

            foreach (var dto in dtos)
            {
                // Records link to clients by code, not by id: a DTO whose ClientNo equals a
                // client's Code gets its name and direction, and with no match both keep their
                // mapped values.
                var client = clients.FirstOrDefault(x => x.Code == dto.ClientNo);
                if (client != null)
                {
                    dto.ClientName = client.Name;
                    dto.ClientDirection = client.Direction;
                }

                // BrushNo is matched against vehicle Code, and the vehicle's Name is written into
                // EmployeeName.
                var vehicle = vehicles.FirstOrDefault(x => x.Code == dto.BrushNo);
                if (vehicle != null)
                {
                    dto.EmployeeName = vehicle.Name;
                }

                if (dto.AreaId is not null)
                {
                    var area = areas.FirstOrDefault(x => x.Id == dto.AreaId);
                    if (area != null)
                    {
                        dto.AreaName = area.Name;
                    }
                }

                if (dto.TypeId is not null)
                {
                    var type = employeeTypes.FirstOrDefault(x => x.Id == dto.TypeId);
                    if (type != null)
                    {
                        dto.EmployeeTypeName = type.Name;
                    }
                }

                if (dto.DepartmentId is not null)
                {
                    // Unlike the other lookups, departments are queried once per DTO inside the
                    // loop, a round trip for each record that has a DepartmentId.
                    var department = await _departmentRepository.FindAsync(x => x.Id == dto.DepartmentId);
                    if (department != null)
                    {
                        dto.DepartmentName = department.Name;
                    }
                }
            }
            return dtos;
        }

        protected override async Task<IQueryable<AccessRecord>> CreateFilteredQueryAsync(AccessRecordPagedAndSortedResultRequestDto input)
        {

            var queryable = await base.CreateFilteredQueryAsync(input);

            // Each WhereIf adds its condition only when the filter is set. The time range is
            // half-open, StartTime inclusive and EndTime exclusive, so a filter from 08:00 to
            // 09:00 excludes a record stamped exactly 09:00. BrushNo uses substring matching,
            // while ClientNo must match exactly and is ignored when blank.
            queryable = queryable.WhereIf(!input.ClientNo.IsNullOrWhiteSpace(), x => x.ClientNo == input.ClientNo)
                        .WhereIf(input.StartTime != null, x => x.ClientTime >= input.StartTime)
                        .WhereIf(input.EndTime != null, x => x.ClientTime < input.EndTime)
                        .WhereIf(input.BrushNo != null, x => x.BrushNo.Contains(input.BrushNo))
                        .WhereIf(input.ClientId != null, x => x.ClientId == input.ClientId)
                        .WhereIf(input.AreaId != null, x => x.AreaId == input.AreaId)
                        .WhereIf(input.DepartmentId != null, x => x.DepartmentId == input.DepartmentId)
                        .WhereIf(input.EmployeeTypeId != null, x => x.TypeId == input.EmployeeTypeId)
    ;

            // Member type is inferred from VehicleId: 人员 keeps records without a vehicle, 车辆 keeps
            // those with one, and any other value leaves the query unfiltered.
            if (input.MemberType is not null)
            {
                if (input.MemberType == AccessControlMemberType.人员)
                {
                    queryable = queryable.Where(x => x.VehicleId == null);
                }
                else if (input.MemberType == AccessControlMemberType.车辆)
                {
                    queryable = queryable.Where(x => x.VehicleId != null);
                }

            }

            if (!string.IsNullOrEmpty(input.EmployeeName))
            {
                // The name search goes through vehicles: the codes of vehicles whose Name contains
                // EmployeeName become the set of BrushNo values to keep.
                var brushNoArr = await _employeeRepository.AsyncExecuter.ToArrayAsync((await _vehicleRepository.GetQueryableAsync()).Where(x => x.Name.Contains(input.EmployeeName)).Select(x => x.Code));

                if (brushNoArr != null && brushNoArr.Length > 0)
                {
                    queryable = queryable.Where(x => brushNoArr.Contains(x.BrushNo));

                }
                else
                {
                    // When no name matches, the result is empty rather than unfiltered.
                    queryable = queryable.Where(x => false);
                }
            }


            return queryable;
        }

        /// <summary>
        /// 将所有人员信息写入到到Face中
        /// </summary>
        /// <returns></returns>
        public virtual async Task<int> TranAllAsync()
        {
            var count = 0;

            // Loads every record at once, with no paging, passing false so details are not
            // included.
            var list = await _repository.GetListAsync(false);

            foreach (var item in list)
            {
                var result = await _accessPersonRecordAppService.CreateAsync(new()
                {
                    RecordTime = item.ClientTime,
                    FaceImageUrl = item.PicUrl,
                    DeviceNo = item.ClientNo,
                    EmployeeCode = item.BrushNo
                });

                // Only non-null results are counted, so the return value is the number of records
                // for which the person-record service returned a result.
                if (result is not null)
                { 
               count++; 

                }
            }

            return count;
        }

    }
}
