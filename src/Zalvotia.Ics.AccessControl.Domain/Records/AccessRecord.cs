/*
 * Defines the three access record entities and their repositories, which add nothing to the
 * generic IRepository. AccessRecord and AccessCurrentRecord identify the device and the brush by
 * strings. AccessPersonRecord also holds required Guid keys of the controller, area and employee.
 */
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Zalvotia.Ics.AccessControl.Enum;

namespace Zalvotia.Ics.AccessControl.Records;

/// <summary>A brush at a device, written by the device gateway.</summary>
public class AccessRecord : Entity<Guid>
{
    public string ClientNo { get; set; }
    public string BrushNo { get; set; }
    public DateTime ClientTime { get; set; }
    public string PicUrl { get; set; }
    /// <summary>
    /// ClientId through VehicleId are nullable, so a brush can be stored with any of them unset,
    /// unlike the required keys of AccessPersonRecord.
    /// </summary>
    public Guid? ClientId { get; set; }
    public Guid? AreaId { get; set; }
    public Guid? DepartmentId { get; set; }
    public Guid? TypeId { get; set; }
    public Guid? VehicleId { get; set; }
}

/// <summary>A person's passage through an access controller.</summary>
public class AccessPersonRecord : Entity<Guid>
{
    public Guid? TenantId { get; set; }
    public Guid ClientId { get; set; }
    public Guid AreaId { get; set; }
    public Guid EmployeeId { get; set; }
    public ClientRecordDirection Direction { get; set; }
    public DateTime RecordTime { get; set; }
    /// <summary>
    /// DeviceNo and EmployeeCode keep the values sent with the passage, next to the ClientId and
    /// EmployeeId keys.
    /// </summary>
    public string DeviceNo { get; set; }
    public string EmployeeCode { get; set; }
    public string FaceImageUrl { get; set; }
}

/// <summary>The latest brush of a person or a vehicle at an access controller.</summary>
public class AccessCurrentRecord : Entity<Guid>
{
    public string InClientNo { get; set; }
    public DateTime InClientTime { get; set; }
    public string BrushNo { get; set; }
    public AccessControlBrushTypeEnum BrushType { get; set; }
    public ClientRecordDirection Direction { get; set; }
    public Guid? AreaId { get; set; }
}

public interface IAccessRecordRepository : IRepository<AccessRecord, Guid>;

public interface IAccessPersonRecordRepository : IRepository<AccessPersonRecord, Guid>;

public interface IAccessCurrentRecordRepository : IRepository<AccessCurrentRecord, Guid>;
