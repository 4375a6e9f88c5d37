/*
 * Stores people for the Xzteco face devices. The app service inserts one row per call, mapped from
 * a create DTO that repeats each entity field except Id. Values are stored exactly as given.
 */
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Zalvotia.Ics.Face.Xzteco.Custs.Dtos;

namespace Zalvotia.Ics.Face.Xzteco.Custs
{
    /// <summary>A person for the Xzteco face devices to take.</summary>
    public class XztecoCust : Entity<Guid>
    {
        /// <summary>
        /// Status, CustSex, CartType and CartStatus are plain ints with no enum in this module, so
        /// any number is accepted.
        /// </summary>
        public int Status { get; set; }
        public string CustCode { get; set; }
        public string CustName { get; set; }
        public string CustDeptName { get; set; }
        public int CustSex { get; set; }
        public string CardNo { get; set; }
        public int CartType { get; set; }
        public int CartStatus { get; set; }
        /// <summary>
        /// FaceId is an int, unlike the Guid FaceId of AccessControlFaceClient, so the two do not
        /// share a key type.
        /// </summary>
        public int FaceId { get; set; }
        public int CustPlanId { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public int Ver { get; set; }
        public string AsyncId { get; set; }
        public string FaceImageUrl { get; set; }
    }

    public interface IXztecoCustAppService : IApplicationService
    {
        Task CreateAsync(CreateXztecoCustDto input);
    }

    public class XztecoCustAppService(IRepository<XztecoCust, Guid> repository) : ApplicationService, IXztecoCustAppService
    {
        /// <summary>
        /// The map from CreateXztecoCustDto is registered in FaceApplicationAutoMapperProfile.
        /// Without it, Map throws before anything is inserted.
        /// </summary>
        public async Task CreateAsync(CreateXztecoCustDto input) => await repository.InsertAsync(ObjectMapper.Map<CreateXztecoCustDto, XztecoCust>(input));
    }
}

namespace Zalvotia.Ics.Face.Xzteco.Custs.Dtos
{
    public class CreateXztecoCustDto
    {
        public int Status { get; set; }
        public string CustCode { get; set; }
        public string CustName { get; set; }
        public string CustDeptName { get; set; }
        public int CustSex { get; set; }
        public string CardNo { get; set; }
        public int CartType { get; set; }
        public int CartStatus { get; set; }
        public int FaceId { get; set; }
        public int CustPlanId { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public int Ver { get; set; }
        public string AsyncId { get; set; }
        public string FaceImageUrl { get; set; }
    }
}
