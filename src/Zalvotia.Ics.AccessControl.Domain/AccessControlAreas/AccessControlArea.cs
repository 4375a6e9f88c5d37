/*
 * Defines access areas and the soft-deletable rows that grant an employee passage in an area,
 * along with their repositories. AccessControlDbContext filters out rows whose IsDeleted is true,
 * so GetAllListAsync and every other query see only current grants.
 */
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.AccessControl.AccessControlAreas;

public class AccessControlArea : Entity<Guid>
{
    public string Name { get; set; }
    public int Index { get; set; }
    public Guid? FaceGroupId { get; set; }
}

/// <summary>An employee who may pass in an area; deleted when that right is revoked.</summary>
public class AccessControlAreaEmployee : Entity<Guid>, ISoftDelete
{
    public Guid? TenantId { get; set; }
    public Guid AreaId { get; set; }
    public Guid EmployeeId { get; set; }
    public bool IsDeleted { get; set; }
}

public interface IAccessControlAreaRepository : IRepository<AccessControlArea, Guid>;

public interface IAccessControlAreaEmployeeRepository : IRepository<AccessControlAreaEmployee, Guid>
{
    Task<List<AccessControlAreaEmployee>> GetAllListAsync(Guid areaId);
}
