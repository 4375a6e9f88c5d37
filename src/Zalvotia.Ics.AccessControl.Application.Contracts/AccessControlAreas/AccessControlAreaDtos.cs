/*
 * Carries access area data and the rows that let an employee pass in an area. Output DTOs are
 * keyed by a Guid Id, the create/update DTOs have no Id, and a paging request lists an area's
 * employees. The two service interfaces add no methods to IApplicationService.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.AccessControl.AccessControlAreas
{
    public interface IAccessControlAreaAppService : IApplicationService;

    public interface IAccessControlAreaEmployeeAppService : IApplicationService;
}

namespace Zalvotia.Ics.AccessControl.AccessControlAreas.Dtos
{
    public class AccessControlAreaDto : EntityDto<Guid>
    {
        public string Name { get; set; }
        public int Index { get; set; }
        public Guid? FaceGroupId { get; set; }
    }

    public class CreateUpdateAccessControlAreaDto
    {
        public string Name { get; set; }
        public int Index { get; set; }
        public Guid? FaceGroupId { get; set; }
    }

    public class AccessControlAreaEmployeeDto : EntityDto<Guid>
    {
        public Guid AreaId { get; set; }
        public Guid EmployeeId { get; set; }
    }

    public class CreateUpdateAccessControlAreaEmployeeDto
    {
        public Guid AreaId { get; set; }
        public Guid EmployeeId { get; set; }
    }

    public class AccessControlAreaEmployeePagedAndSortedResultRequestDto : PagedAndSortedResultRequestDto
    {
        /// <summary>
        /// AreaId, DepartmentId and TypeId are plain Guids, so none of them can be null, unlike
        /// AreaId in the access controller paging request.
        /// </summary>
        public Guid AreaId { get; set; }
        public Guid DepartmentId { get; set; }
        public Guid TypeId { get; set; }
        /// <summary>Part of the name, phone, id card or card number.</summary>
        public string QueryString { get; set; }
    }
}
