/*
 * Implements a repository over AccessControlDbContext for each entity the context maps, on top of
 * ABP's EfCoreRepository. Most add no methods. The custom ones either query DbContext.Set directly
 * or call FindAsync, which gives null when no row matches. Lookups by code or tenant compare for
 * exact equality in the database.
 */
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Zalvotia.Ics.AccessControl.AccessControlAreas;
using Zalvotia.Ics.AccessControl.AccessControlClients;
using Zalvotia.Ics.AccessControl.Records;
using Zalvotia.Ics.Face.Clients;
using Zalvotia.Ics.Face.Xzteco.Custs;
using Zalvotia.Ics.Face.Xzteco.Devs;
using Zalvotia.Ics.OrganizationUnit.Departments;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Zalvotia.Ics.OrganizationUnit.Vehicles;

namespace Zalvotia.Ics.AccessControl.EntityFrameworkCore;

public class AccessControlAreaRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, AccessControlArea, Guid>(serviceProvider), IAccessControlAreaRepository;

public class AccessControlAreaEmployeeRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, AccessControlAreaEmployee, Guid>(serviceProvider), IAccessControlAreaEmployeeRepository
{
    /// <summary>
    /// An area with no grants gives an empty list, and the context's query filter drops
    /// soft-deleted grants.
    /// </summary>
    public Task<List<AccessControlAreaEmployee>> GetAllListAsync(Guid areaId) => DbContext.Set<AccessControlAreaEmployee>().Where(x => x.AreaId == areaId).ToListAsync();
}

public class AccessControlClientRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, AccessControlClient, Guid>(serviceProvider), IAccessControlClientRepository
{
    /// <summary>
    /// Matches Code exactly, so an unknown code gives null and the caller has to check for it.
    /// </summary>
    public Task<AccessControlClient> GetAsync(string code) => FindAsync(x => x.Code == code);
}

public class AccessControlFaceClientRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, AccessControlFaceClient, Guid>(serviceProvider), IAccessControlFaceClientRepository
{
    /// <summary>
    /// Ignores the row with the given id, so an update that keeps its own code passes. For example,
    /// if device A holds code "D1", CheckCodeAsync with A's id and "D1" is true, while with B's id
    /// it is false. SQLite compares text case-sensitively by default, so "d1" would pass for B.
    /// </summary>
    public async Task<bool> CheckCodeAsync(Guid id, string code) => !await DbContext.Set<AccessControlFaceClient>().AnyAsync(x => x.Id != id && x.Code == code);

    /// <summary>
    /// Applies no other filter, so an area without face devices gives an empty list.
    /// </summary>
    public Task<List<AccessControlFaceClient>> GetListByAreaIdAsync(Guid areaId) => DbContext.Set<AccessControlFaceClient>().Where(x => x.AreaId == areaId).ToListAsync();
}

public class AccessRecordRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, AccessRecord, Guid>(serviceProvider), IAccessRecordRepository;

public class AccessPersonRecordRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, AccessPersonRecord, Guid>(serviceProvider), IAccessPersonRecordRepository;

public class AccessCurrentRecordRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, AccessCurrentRecord, Guid>(serviceProvider), IAccessCurrentRecordRepository;

public class EmployeeRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, Employee, Guid>(serviceProvider), IEmployeeRepository
{
    /// <summary>
    /// EF Core compares a null tenantId as IS NULL. A null tenantId therefore finds only employees
    /// with no tenant, never an employee of a tenant that has the same code.
    /// </summary>
    public Task<Employee> GetAsync(Guid? tenantId, string code) => FindAsync(x => x.TenantId == tenantId && x.Code == code);
}

public class EmployeeTypeRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, EmployeeType, Guid>(serviceProvider), IEmployeeTypeRepository;

public class DepartmentRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, Department, Guid>(serviceProvider), IDepartmentRepository;

public class VehicleRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, Vehicle, Guid>(serviceProvider), IVehicleRepository;

public class FaceClientRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, FaceClient, Guid>(serviceProvider), IFaceClientRepository;

/// <summary>
/// This repository and the next implement no repository interface of their own, unlike the others
/// here.
/// </summary>
public class XztecoCustRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, XztecoCust, Guid>(serviceProvider);

public class XztecoDevCustRepository(IServiceProvider serviceProvider)
    : EfCoreRepository<AccessControlDbContext, XztecoDevCust, Guid>(serviceProvider);
