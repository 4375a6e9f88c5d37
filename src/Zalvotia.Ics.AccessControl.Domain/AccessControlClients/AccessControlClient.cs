using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.AccessControl.AccessControlClients;

/// <summary>An access controller of an area.</summary>
public class AccessControlClient : Entity<Guid>
{
    public Guid? TenantId { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public Guid AreaId { get; set; }
    public ClientRecordDirection Direction { get; set; }
}

/// <summary>A face device of an area, bound to a face client of the Face module.</summary>
public class AccessControlFaceClient : Entity<Guid>
{
    public string Code { get; set; }
    public Guid AreaId { get; set; }
    public Guid FaceId { get; set; }
}

public interface IAccessControlClientRepository : IRepository<AccessControlClient, Guid>
{
    /// <summary>The access controller with the code, or null.</summary>
    Task<AccessControlClient> GetAsync(string code);
}

public interface IAccessControlFaceClientRepository : IRepository<AccessControlFaceClient, Guid>
{
    /// <summary>True when no other face device holds the code.</summary>
    Task<bool> CheckCodeAsync(Guid id, string code);

    Task<List<AccessControlFaceClient>> GetListByAreaIdAsync(Guid areaId);
}
