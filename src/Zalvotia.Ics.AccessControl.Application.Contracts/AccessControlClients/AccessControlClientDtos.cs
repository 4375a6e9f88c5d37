/*
 * Carries data for the access controllers and face devices of an area. The output DTOs add
 * AreaName, and the face DTO also adds FaceName; the AccessControlClient and
 * AccessControlFaceClient entities hold neither, so mapping from the entity alone cannot fill
 * them. The service interfaces declare no methods of their own.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.AccessControl.AccessControlClients
{
    public interface IAccessControlClientAppService : IApplicationService;

    public interface IAccessControlFaceClientAppService : IApplicationService;
}

namespace Zalvotia.Ics.AccessControl.AccessControlClients.Dtos
{
    public class AccessControlClientDto : EntityDto<Guid>
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public Guid AreaId { get; set; }
        public ClientRecordDirection Direction { get; set; }
        public string AreaName { get; set; }
    }

    public class CreateUpdateAccessControlClientDto
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public Guid AreaId { get; set; }
        public ClientRecordDirection Direction { get; set; }
    }

    public class AccessControlClientPagedAndSortedResultRequestDto : PagedAndSortedResultRequestDto
    {
        /// <summary>
        /// Nullable, unlike the AreaId filter of the area employee request, so this filter can be
        /// left out.
        /// </summary>
        public Guid? AreaId { get; set; }
    }

    public class AccessControlFaceClientDto : EntityDto<Guid>
    {
        public string Code { get; set; }
        public Guid AreaId { get; set; }
        public Guid FaceId { get; set; }
        public string AreaName { get; set; }
        public string FaceName { get; set; }
    }

    public class CreateUpdateAccessControlFaceClientDto
    {
        public string Code { get; set; }
        public Guid AreaId { get; set; }
        public Guid FaceId { get; set; }
    }
}
