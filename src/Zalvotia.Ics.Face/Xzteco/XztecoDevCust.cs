/*
 * Stores per-device instructions. Each row names a device by DevSn and a person by the int CustId,
 * and says whether to create or delete that person on the device. The app service inserts one
 * mapped row per call.
 */
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Zalvotia.Ics.Face.Xzteco.Devs.Dtos;
using Zalvotia.Ics.Face.Xzteco.Enums;

namespace Zalvotia.Ics.Face.Xzteco.Devs
{
    /// <summary>A person to add to or remove from one Xzteco face device.</summary>
    public class XztecoDevCust : Entity<Guid>
    {
        public string DevSn { get; set; }
        /// <summary>
        /// CustId is an int, while the key of XztecoCust is a Guid.
        /// </summary>
        public int CustId { get; set; }
        public string AsyncId { get; set; }
        /// <summary>
        /// A DTO whose Status is never set maps to 0, which is neither Create nor Delete.
        /// </summary>
        public XztecoDevCustEnum Status { get; set; }
    }

    public interface IXztecoDevCustAppService : IApplicationService
    {
        Task CreateAsync(CreateXztecoDevCustDto input);
    }

    public class XztecoDevCustAppService(IRepository<XztecoDevCust, Guid> repository) : ApplicationService, IXztecoDevCustAppService
    {
        public async Task CreateAsync(CreateXztecoDevCustDto input) => await repository.InsertAsync(ObjectMapper.Map<CreateXztecoDevCustDto, XztecoDevCust>(input));
    }
}

namespace Zalvotia.Ics.Face.Xzteco.Devs.Dtos
{
    public class CreateXztecoDevCustDto
    {
        public string DevSn { get; set; }
        public int CustId { get; set; }
        public string AsyncId { get; set; }
        public XztecoDevCustEnum Status { get; set; }
    }
}

namespace Zalvotia.Ics.Face.Xzteco.Enums
{
    public enum XztecoDevCustEnum
    {
        Create = 1,
        Delete = 2
    }
}
