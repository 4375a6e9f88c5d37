/*
 * Supplies the access-control module's face-recognition configuration: display flags from
 * settings, the face group IDs linked to access-control areas, and the IDs of face clients in
 * those groups. GetClientListAsync builds on GetClientGroupIdListAsync, so the client list follows
 * whichever areas currently have a face group.
 */
using Zalvotia.Ics.AccessControl.AccessControlAreas;
using Zalvotia.Ics.Face.Clients;
using Zalvotia.Ics.Face.Units;
using Zalvotia.Ics.Face.Web.Units;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Settings;

namespace Zalvotia.Ics.AccessControl;

public class AccessControlFaceModuleProvider : IFaceModuleProvider, IScopedDependency
{
    public string ModuleCode { get; } = "AccessControl";

    public bool ShowGroupList { get; } = true;


    private readonly ISettingProvider _settingProvider;
    private readonly IAccessControlAreaRepository _areaRepository;
    private readonly IFaceClientRepository _faceClientRepository;

    public AccessControlFaceModuleProvider(
        ISettingProvider settingProvider,
        IAccessControlAreaRepository areaRepository,
        IFaceClientRepository faceClientRepository)
    {
        _settingProvider = settingProvider;
        _areaRepository = areaRepository;
        _faceClientRepository = faceClientRepository;
    }

    public async Task<FaceModuleOptionsSettings> GetSettingsAsync()
    {
        // The two visibility flags come from settings, each awaited in turn, while the export flag
        // is always true.
        var settings = new FaceModuleOptionsSettings
        {
            TemperatureVisible = await _settingProvider.GetAsync<bool>("Ics.AccessControl.TemperatureVisible"),
            HealthVisible = await _settingProvider.GetAsync<bool>("Ics.AccessControl.HealthVisible"),
            KQExportVisible = true,
        };

        return settings;
    }

    public async Task<List<System.Guid>> GetClientGroupIdListAsync()
    {
        // Loads every area, skips those without a face group, and keeps duplicates when areas
        // share a group.
        return (await _areaRepository.GetListAsync())
            .Where(x => x.FaceGroupId.HasValue)
            .Select(x => x.FaceGroupId!.Value).ToList();
    }

    public async Task<List<System.Guid>> GetClientListAsync()
    {
        var groupIds = await GetClientGroupIdListAsync();

        // Clients with no group are excluded; if no area has a group, the list is empty and
        // nothing matches.
        var queryClient = (await _faceClientRepository.GetQueryableAsync())
            .Where(x => x.GroupId != null && groupIds.Contains(x.GroupId!.Value))
            .Select(x => x.Id);
        // The query runs only here, through the repository's async executer.
        return await _faceClientRepository.AsyncExecuter.ToListAsync(queryClient);
    }
}
