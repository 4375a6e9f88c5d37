/*
 * Stores face clients and binds one to a client of another module by writing ModuleCode and
 * ModuleClientId. The app service lists every face client as its Id and Name. BindAsync loads one
 * row, changes it and updates it.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.Face.Clients;

public class FaceClient : Entity<Guid>
{
    public string Name { get; set; }
    public Guid? GroupId { get; set; }
    /// <summary>The module that the face client is bound to, and its client there.</summary>
    public string ModuleCode { get; set; }
    public Guid? ModuleClientId { get; set; }
}

public interface IFaceClientRepository : IRepository<FaceClient, Guid>;

public class FaceClientDto : EntityDto<Guid>
{
    public string Name { get; set; }
}

public interface IFaceClientAppService : IApplicationService
{
    Task<ListResultDto<FaceClientDto>> GetAllListAsync();
    Task BindAsync(Guid faceId, string moduleCode, Guid clientId);
}

public class FaceClientAppService(IFaceClientRepository repository) : ApplicationService, IFaceClientAppService
{
    public async Task<ListResultDto<FaceClientDto>> GetAllListAsync() =>
        new(ObjectMapper.Map<List<FaceClient>, List<FaceClientDto>>(await repository.GetListAsync()));

    public async Task BindAsync(Guid faceId, string moduleCode, Guid clientId)
    {
        // GetAsync throws EntityNotFoundException for an unknown faceId, and the exception filter
        // answers that with 404. A binding that already exists is overwritten, not added to.
        var faceClient = await repository.GetAsync(faceId);
        faceClient.ModuleCode = moduleCode;
        faceClient.ModuleClientId = clientId;
        await repository.UpdateAsync(faceClient);
    }
}
