/*
 * Seeds raw access records through the repository, as the device gateway would, and queries them
 * through the record API. The fixture's setup runs once, and its ids serve the filter tests below.
 * One test copies records into person records with tran-all. Another counts distinct days per
 * vehicle in the vehicle report.
 */
using Volo.Abp.Application.Dtos;
using Xunit;
using Zalvotia.Ics.AccessControl.AccessControlAreas.Dtos;
using Zalvotia.Ics.AccessControl.AccessControlClients.Dtos;
using Zalvotia.Ics.AccessControl.Records;
using Zalvotia.Ics.AccessControl.Records.Dtos;
using Zalvotia.Ics.OrganizationUnit.Departments;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Zalvotia.Ics.OrganizationUnit.Vehicles;

namespace Zalvotia.Ics.AccessControl.Tests;

/// <summary>Records as the device gateway writes them: a person at R1, a vehicle at R1, a person at an unknown R2.</summary>
public class AccessRecordHost : AccessControlHost, IAsyncLifetime
{
    /// <summary>
    /// Ids made during setup, read by tests to build filters.
    /// </summary>
    public Guid AreaId, ClientId, TypeId, DepartmentId;

    /// <summary>
    /// xUnit runs this once before the class's tests use the fixture.
    /// </summary>
    public async Task InitializeAsync()
    {
        AreaId = (await PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Gate" })).Id;
        ClientId = (await PostAsync<AccessControlClientDto>("access-control-client", new { code = "R1", name = "Door", areaId = AreaId, direction = 1 })).Id;
        TypeId = (await InsertAsync(new EmployeeType { Name = "Staff" })).Id;
        DepartmentId = (await InsertAsync(new Department { Name = "Guard" })).Id;
        var vehicle = await InsertAsync(new Vehicle { Code = "CAR1", Name = "Truck" });
        // The only record linked to a controller, area, type and department.
        await InsertAsync(new AccessRecord { ClientNo = "R1", BrushNo = "RY1", ClientTime = new DateTime(2026, 2, 1, 8, 0, 0), ClientId = ClientId, AreaId = AreaId, TypeId = TypeId, DepartmentId = DepartmentId });
        await InsertAsync(new AccessRecord { ClientNo = "R1", BrushNo = "CAR1", ClientTime = new DateTime(2026, 2, 2, 8, 0, 0), VehicleId = vehicle.Id, DepartmentId = TypeId });
        // R2 was never created as a controller, and this record has no links.
        await InsertAsync(new AccessRecord { ClientNo = "R2", BrushNo = "RY2", ClientTime = new DateTime(2026, 2, 3, 8, 0, 0) });
    }

    Task IAsyncLifetime.DisposeAsync() => Task.CompletedTask;
}

public class AccessRecordTests(AccessRecordHost host) : IClassFixture<AccessRecordHost>
{
    /// <summary>
    /// Sorted so that assertions do not depend on server order.
    /// </summary>
    private async Task<IEnumerable<string>> BrushNos(string filter) =>
        (await host.GetAsync<PagedResultDto<AccessRecordDto>>("access-record?" + filter)).Items.Select(x => x.BrushNo).Order();

    [Fact]
    public async Task ListFiltersAndFillsNames()
    {
        var records = (await host.GetAsync<PagedResultDto<AccessRecordDto>>("access-record?clientNo=R1")).Items.OrderBy(x => x.ClientTime).ToList();
        Assert.Equal(("Door", ClientRecordDirection.Out, "Gate", "Staff", "Guard"),
            (records[0].ClientName, records[0].ClientDirection, records[0].AreaName, records[0].EmployeeTypeName, records[0].DepartmentName));
        // A vehicle's name comes back in EmployeeName.
        Assert.Equal(("CAR1", "Truck"), (records[1].BrushNo, records[1].EmployeeName));
        // An end time of 3 February leaves out RY2 at 08:00 that day, so here the end bound acts
        // as an instant rather than a whole day.
        Assert.Equal(["CAR1"], await BrushNos("startTime=2026-02-02&endTime=2026-02-03"));
        // The brush filter matches part of a number: RY matches both RY1 and RY2.
        Assert.Equal(["RY1", "RY2"], await BrushNos("brushNo=RY"));
        Assert.Equal(["RY1"], await BrushNos($"clientId={host.ClientId}&areaId={host.AreaId}&departmentId={host.DepartmentId}"));
        // The name filter also searches vehicle names, so "Tru" finds Truck.
        Assert.Equal(["CAR1"], await BrushNos("employeeName=Tru"));
        Assert.Empty(await BrushNos("employeeName=Bus"));
    }

    [Fact]
    public async Task EmployeeTypeFilterComparesTheRecordsType()
    {
        // The CAR1 record holds the same Guid in DepartmentId but is not returned, so the filter
        // reads the record's TypeId.
        Assert.Equal(["RY1"], await BrushNos($"employeeTypeId={host.TypeId}"));
    }

    [Fact]
    public async Task MemberTypeKeepsPersonsWithoutVehicleAndVehicles()
    {
        // Type 1 keeps brushes with no vehicle link, whether or not an employee is known.
        Assert.Equal(["RY1", "RY2"], await BrushNos("memberType=1&brushNo=RY"));
        Assert.Equal(["CAR1"], await BrushNos("memberType=2"));
    }

    [Fact]
    public async Task TranAllCopiesTheRecordsOfKnownDevicesAndEmployees()
    {
        // RY1 gets a matching employee only in this test.
        var employee = await host.InsertAsync(new Employee { Code = "RY1", Name = "Li" });

        // The reply is the number of person records created.
        var created = await host.PostAsync<int>("access-record/tran-all");

        var copied = Assert.Single(await host.ListAsync<AccessPersonRecord>(), x => x.EmployeeId == employee.Id);
        // Only RY1 at R1 has both a known device and a known employee; CAR1 has no employee and
        // RY2's R2 is unknown, so one record is copied with R1's Out direction.
        Assert.Equal((1, host.ClientId, ClientRecordDirection.Out, new DateTime(2026, 2, 1, 8, 0, 0)), (created, copied.ClientId, copied.Direction, copied.RecordTime));
    }

    [Fact]
    public async Task VehicleReportCountsTheDistinctDaysOfEachVehicle()
    {
        var type = await host.InsertAsync(new EmployeeType { Name = "Lorry" });
        var department = await host.InsertAsync(new Department { Name = "Logistics" });
        await host.InsertAsync(new Vehicle { Code = "V1", Name = "Van", TypeId = type.Id, DepartmentId = department.Id });
        await host.InsertAsync(new Vehicle { Code = "V2", Name = "Bus" });
        // Two brushes on 1 March and one on 2 March make two distinct days for V1.
        foreach (var time in new[] { new DateTime(2026, 3, 1, 8, 0, 0), new DateTime(2026, 3, 1, 18, 0, 0), new DateTime(2026, 3, 2, 8, 0, 0) })
            await host.InsertAsync(new AccessRecord { ClientNo = "R1", BrushNo = "V1", ClientTime = time });

        var report = await host.GetAsync<ListResultDto<VehicleDayCountReportDto>>("access-record-report/vehicle-report-list");

        var van = Assert.Single(report.Items, x => x.Vehicle.Code == "V1");
        Assert.Equal((2, "Lorry", "Logistics"), (van.DayCount, van.Vehicle.TypeName, van.Vehicle.DepartmentName));
        // V2 has no records yet still appears, with a count of 0.
        Assert.Equal(0, Assert.Single(report.Items, x => x.Vehicle.Code == "V2").DayCount);
    }
}
