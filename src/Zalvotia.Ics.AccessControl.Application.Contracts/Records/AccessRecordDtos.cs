/*
 * Defines the contracts of access records: raw brushes at devices, a person's passages through a
 * controller, the latest brushes, and report and event shapes built on them. Output DTOs extend
 * the entity fields with display names, such as client, area, employee, department and type, that
 * the entities do not store. Only IAccessPersonRecordAppService declares a method; the other
 * service interfaces add nothing to IApplicationService.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zalvotia.Ics.AccessControl.Enum;
using Zalvotia.Ics.AccessControl.Records.Dtos;
using Zalvotia.Ics.OrganizationUnit.Vehicles.Dtos;

namespace Zalvotia.Ics.AccessControl.Records
{
    public interface IAccessRecordAppService : IApplicationService;

    public interface IAccessRecordReportAppService : IApplicationService;

    public interface IAccessCurrentRecordAppService : IApplicationService;

    public interface IAccessPersonRecordAppService : IApplicationService
    {
        /// <summary>Null when the device number or the employee code is not known.</summary>
        Task<AccessPersonRecordDto> CreateAsync(CreateUpdateAccessPersonRecordDto input);
    }
}

namespace Zalvotia.Ics.AccessControl.Records.Dtos
{
    /// <summary>
    /// The ids are nullable, as on AccessRecord. ClientName through AreaName are the same seven
    /// display fields that AccessRecordEto carries.
    /// </summary>
    public class AccessRecordDto : EntityDto<Guid>
    {
        public string ClientNo { get; set; }
        public string BrushNo { get; set; }
        public DateTime ClientTime { get; set; }
        public Guid? AreaId { get; set; }
        public Guid? DepartmentId { get; set; }
        public Guid? TypeId { get; set; }
        public string ClientName { get; set; }
        public ClientRecordDirection? ClientDirection { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeTypeName { get; set; }
        public string DepartmentName { get; set; }
        public string Phone { get; set; }
        public string AreaName { get; set; }
    }

    /// <summary>
    /// Every filter here is nullable or a reference type, so each one can be left out on its own.
    /// </summary>
    public class AccessRecordPagedAndSortedResultRequestDto : PagedAndSortedResultRequestDto
    {
        public string ClientNo { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string BrushNo { get; set; }
        public Guid? ClientId { get; set; }
        public Guid? AreaId { get; set; }
        public Guid? DepartmentId { get; set; }
        public Guid? EmployeeTypeId { get; set; }
        /// <summary>
        /// The two members of AccessControlMemberType are 1 and 2.
        /// </summary>
        public AccessControlMemberType? MemberType { get; set; }
        /// <summary>Part of the vehicle's name.</summary>
        public string EmployeeName { get; set; }
    }

    public class AccessPersonRecordDto : EntityDto<Guid>
    {
        public Guid ClientId { get; set; }
        public Guid AreaId { get; set; }
        public Guid EmployeeId { get; set; }
        public ClientRecordDirection Direction { get; set; }
        public DateTime RecordTime { get; set; }
        public string ClientName { get; set; }
        public string AreaName { get; set; }
        public string EmployeeName { get; set; }
        public string DepartmentName { get; set; }
        public string TypeName { get; set; }
    }

    /// <summary>
    /// Holds every stored field of AccessPersonRecord. DeviceNo and EmployeeCode are the raw values
    /// as sent, and ClientId, AreaId, EmployeeId and Direction name the same controller and
    /// employee by key.
    /// </summary>
    public class CreateUpdateAccessPersonRecordDto
    {
        public string DeviceNo { get; set; }
        public string EmployeeCode { get; set; }
        public DateTime RecordTime { get; set; }
        public string FaceImageUrl { get; set; }
        public Guid? TenantId { get; set; }
        public Guid ClientId { get; set; }
        public Guid AreaId { get; set; }
        public ClientRecordDirection Direction { get; set; }
        public Guid EmployeeId { get; set; }
    }

    /// <summary>
    /// Read-only view of the export filter, implemented by both the export DTO and the paging
    /// request below, so code that takes the interface accepts either. All five members are
    /// non-nullable value types, so none of them can be absent.
    /// </summary>
    public interface IAccessPersonRecordExportExcelDto
    {
        DateTime BeginDate { get; }
        DateTime EndDate { get; }
        Guid AreaId { get; }
        Guid DepartmentId { get; }
        Guid EmployeeTypeId { get; }
    }

    public class AccessPersonRecordExportExcelDto : IAccessPersonRecordExportExcelDto
    {
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public Guid AreaId { get; set; }
        public Guid DepartmentId { get; set; }
        public Guid EmployeeTypeId { get; set; }
    }

    /// <summary>
    /// Implements the export filter interface, so a paging request can be passed wherever that
    /// filter is expected.
    /// </summary>
    public class AccessPersonRecordPagedAndSortedResultRequestDto : PagedAndSortedResultRequestDto, IAccessPersonRecordExportExcelDto
    {
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public Guid AreaId { get; set; }
        public Guid DepartmentId { get; set; }
        public Guid EmployeeTypeId { get; set; }
    }

    /// <summary>
    /// Counts passages split by direction, one count for each ClientRecordDirection member.
    /// </summary>
    public class AccessPersonRecordCountDto
    {
        public int InCount { get; set; }
        public int OutCount { get; set; }
    }

    public class AccessCurrentRecordDto : EntityDto<Guid>
    {
        public string InClientNo { get; set; }
        public DateTime InClientTime { get; set; }
        public string BrushNo { get; set; }
        /// <summary>
        /// A DTO built without setting BrushType carries 0, which names no
        /// AccessControlBrushTypeEnum member.
        /// </summary>
        public AccessControlBrushTypeEnum BrushType { get; set; }
        public ClientRecordDirection Direction { get; set; }
        public Guid? AreaId { get; set; }
    }

    /// <summary>
    /// Has no AreaId, unlike the entity and the output DTO, so an area cannot be set through it.
    /// </summary>
    public class CreateUpdateAccessCurrentRecordDto
    {
        public string InClientNo { get; set; }
        public DateTime InClientTime { get; set; }
        public string BrushNo { get; set; }
        public AccessControlBrushTypeEnum BrushType { get; set; }
        public ClientRecordDirection Direction { get; set; }
    }

    /// <summary>
    /// Adds BrushName, a field that AccessCurrentRecord does not store.
    /// </summary>
    public class AccessCurrentRecordAllDto : AccessCurrentRecordDto
    {
        public string BrushName { get; set; }
    }

    /// <summary>
    /// Pairs a vehicle with its day count and its last record. For example, three records on one
    /// day and one on the next give DayCount 2. LastRecord is of the person record type,
    /// AccessPersonRecordDto.
    /// </summary>
    public class VehicleDayCountReportDto
    {
        public VehicleDto Vehicle { get; set; }
        /// <summary>The number of distinct days with access records.</summary>
        public int DayCount { get; set; }
        public AccessPersonRecordDto LastRecord { get; set; }
    }
}

namespace Zalvotia.Ics.AccessControl.Records.Etos
{
    /// <summary>
    /// Carries only the display fields of an access record, without its ids, numbers or time.
    /// </summary>
    public class AccessRecordEto
    {
        public string ClientName { get; set; }
        public ClientRecordDirection? ClientDirection { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeTypeName { get; set; }
        public string DepartmentName { get; set; }
        public string Phone { get; set; }
        public string AreaName { get; set; }
    }
}
