/*
 * Defines departments, which hold only a name, and their generic repository.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.OrganizationUnit.Departments;

public class Department : Entity<Guid>
{
    public string Name { get; set; }
}

public interface IDepartmentRepository : IRepository<Department, Guid>;
