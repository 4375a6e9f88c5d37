/*
 * Defines employees and employee types with their repositories, and a DTO that adds department and
 * type names. IEmployeeRepository adds a lookup by tenant and code.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.OrganizationUnit.Employees
{
    public class Employee : Entity<Guid>
    {
        /// <summary>
        /// Nullable. The tenant lookup matches it exactly, so an employee with no tenant is found
        /// only with a null tenant.
        /// </summary>
        public Guid? TenantId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string IdCard { get; set; }
        public string CardNo { get; set; }
        public string HeadImageUrl { get; set; }
        public Guid DepartmentId { get; set; }
        public Guid TypeId { get; set; }
    }

    public class EmployeeType : Entity<Guid>
    {
        public string Name { get; set; }
    }

    public interface IEmployeeRepository : IRepository<Employee, Guid>
    {
        /// <summary>The tenant's employee with the code, or null.</summary>
        Task<Employee> GetAsync(Guid? tenantId, string code);
    }

    public interface IEmployeeTypeRepository : IRepository<EmployeeType, Guid>;
}

namespace Zalvotia.Ics.OrganizationUnit.Employees.Dtos
{
    public class EmployeeDto : EntityDto<Guid>
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public Guid DepartmentId { get; set; }
        public Guid TypeId { get; set; }
        /// <summary>
        /// DepartmentName and TypeName are not Employee properties, so they are not filled from the
        /// entity by name.
        /// </summary>
        public string DepartmentName { get; set; }
        public string TypeName { get; set; }
    }
}
