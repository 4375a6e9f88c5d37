/*
 * Binds an AccessControlFaceClient's face library to that client whenever the local event bus
 * reports a change to one, tagging the binding with "AccessControl" and the entity Id.
 */
using Zalvotia.Ics.AccessControl.AccessControlClients;
using Zalvotia.Ics.Face.Clients;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;
using System.Threading.Tasks;

namespace Zalvotia.Ics.AccessControl.LocalEventHandlers;


/// <summary>
/// 本地事件处理器
/// 访问控制客户端绑定人脸库
/// </summary>
public class AccessControlFaceClientLocalEventHandler : ILocalEventHandler<EntityChangedEventData<AccessControlFaceClient>>, ITransientDependency
{

    private readonly IFaceClientAppService _faceClientService;

    public AccessControlFaceClientLocalEventHandler(IFaceClientAppService faceClientService)
    {
        _faceClientService = faceClientService;
    }

    /// <summary>
    /// EntityChangedEventData is raised for creation, update and deletion alike, so this bind runs
    /// after each of them, even a delete.
    /// </summary>
    public async Task HandleEventAsync(EntityChangedEventData<AccessControlFaceClient> eventData)
    {
        var client = eventData.Entity;

        // 绑定人脸库到当前访问控制客户端
        await _faceClientService.BindAsync(client.FaceId, "AccessControl", client.Id);
    }
}
