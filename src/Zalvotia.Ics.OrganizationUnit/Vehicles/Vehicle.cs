/*
 * Defines vehicles, each with a department and a type, along with a repository and a DTO that adds
 * department and type names. VehicleDayCountReportDto carries that DTO.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.OrganizationUnit.Vehicles
{
    public class Vehicle : Entity<Guid>
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public Guid DepartmentId { get; set; }
        public Guid TypeId { get; set; }
    }

    public interface IVehicleRepository : IRepository<Vehicle, Guid>;
}

namespace Zalvotia.Ics.OrganizationUnit.Vehicles.Dtos
{
    public class VehicleDto : EntityDto<Guid>
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public Guid DepartmentId { get; set; }
        public Guid TypeId { get; set; }
        /// <summary>
        /// Neither name is a Vehicle property.
        /// </summary>
        public string DepartmentName { get; set; }
        public string TypeName { get; set; }
    }
}
