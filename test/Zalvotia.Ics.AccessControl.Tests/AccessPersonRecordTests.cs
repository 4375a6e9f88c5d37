/*
 * Tests the person-record API, whose records link a controller, an area and an employee. Creation
 * resolves the device code and the employee code. A second test seeds two areas, three
 * controllers, two departments, two employee types and five records. It then checks the list
 * order, filters, report list and today's in and out counts. A third test uses a client with the
 * list permission refused.
 */
using System.Net;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zalvotia.Ics.AccessControl.AccessControlAreas.Dtos;
using Zalvotia.Ics.AccessControl.AccessControlClients.Dtos;
using Zalvotia.Ics.AccessControl.Records;
using Zalvotia.Ics.AccessControl.Records.Dtos;
using Zalvotia.Ics.OrganizationUnit.Departments;
using Zalvotia.Ics.OrganizationUnit.Employees;

namespace Zalvotia.Ics.AccessControl.Tests;

/// <summary>
/// Both tests share one database, so the 2025 record from the first test would show up in the
/// second one's lists unless a filter excludes it.
/// </summary>
public class AccessPersonRecordTests(AccessControlHost host) : IClassFixture<AccessControlHost>
{
    /// <summary>
    /// Posts as a device would, by device code and employee code, and returns the filled record.
    /// </summary>
    private Task<AccessPersonRecordDto> RecordAsync(string deviceNo, string employeeCode, DateTime recordTime) =>
        host.PostAsync<AccessPersonRecordDto>("access-person-record", new { deviceNo, employeeCode, recordTime });

    [Fact]
    public async Task CreateFillsTheControllerAndEmployeeOrAnswersNothing()
    {
        var area = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Hall" });
        // The check below shows direction 1 stored as ClientRecordDirection.Out.
        var client = await host.PostAsync<AccessControlClientDto>("access-control-client", new { code = "P-OUT", areaId = area.Id, direction = 1 });
        var employee = await host.InsertAsync(new Employee { Code = "RYP1" });

        var record = await RecordAsync("P-OUT", "RYP1", new DateTime(2025, 4, 1));

        Assert.Equal((area.Id, client.Id, employee.Id, ClientRecordDirection.Out), (record.AreaId, record.ClientId, record.EmployeeId, record.Direction));
        // An unknown device code or an unknown employee code gets a successful but empty reply.
        Assert.Equal("", await host.PostAsync<string>("access-person-record", new { deviceNo = "P-NONE", employeeCode = "RYP1" }));
        Assert.Equal("", await host.PostAsync<string>("access-person-record", new { deviceNo = "P-OUT", employeeCode = "RY-NONE" }));
        // Exactly one record exists for this controller, so the reply for the unknown employee
        // stored nothing.
        Assert.Single(await host.ListAsync<AccessPersonRecord>(), x => x.ClientId == client.Id);
    }

    [Fact]
    public async Task ListsFilterWithNamesNewestFirstAndTodayCounts()
    {
        var hall = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Hall 1" });
        var yard = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Yard 1" });
        await host.PostAsync<AccessControlClientDto>("access-control-client", new { code = "PIN", name = "Entry", areaId = hall.Id });
        await host.PostAsync<AccessControlClientDto>("access-control-client", new { code = "POUT", areaId = hall.Id, direction = 1 });
        await host.PostAsync<AccessControlClientDto>("access-control-client", new { code = "Q1", areaId = yard.Id });
        // The sales department and the guest type have no names; they are used only as filter
        // values.
        Guid ops = (await host.InsertAsync(new Department { Name = "Ops" })).Id, sales = (await host.InsertAsync(new Department())).Id;
        Guid staff = (await host.InsertAsync(new EmployeeType { Name = "Staff" })).Id, guest = (await host.InsertAsync(new EmployeeType())).Id;
        await host.InsertAsync(new Employee { Code = "E1", Name = "Zhou", DepartmentId = ops, TypeId = staff });
        await host.InsertAsync(new Employee { Code = "E2", DepartmentId = sales, TypeId = guest });
        // r4 and r5 fall on today, so they feed the today-count check and lead the newest-first
        // list.
        DateTime r1 = new(2026, 1, 10, 8, 0, 0), r2 = new(2026, 1, 11, 9, 0, 0), r3 = new(2026, 1, 12, 10, 0, 0), r4 = DateTime.Today.AddMinutes(1), r5 = DateTime.Today.AddMinutes(2);
        await RecordAsync("PIN", "E1", r1);
        await RecordAsync("POUT", "E2", r2);
        await RecordAsync("Q1", "E1", r3);
        await RecordAsync("PIN", "E2", r4);
        await RecordAsync("POUT", "E1", r5);

        // The begin date leaves out the first test's 2025 record, and maxResultCount keeps all
        // five on one page.
        var all = (await host.GetAsync<PagedResultDto<AccessPersonRecordDto>>("access-person-record?beginDate=2026-01-01&maxResultCount=100")).Items;
        Assert.Equal([r5, r4, r3, r2, r1], all.Select(x => x.RecordTime));
        Assert.Equal(("Hall 1", "Entry", "Zhou", "Ops", "Staff"), all.Where(x => x.RecordTime == r1).Select(x => (x.AreaName, x.ClientName, x.EmployeeName, x.DepartmentName, x.TypeName)).Single());
        // The same begin and end date still return r2 at 09:00, so the end date covers that whole
        // day.
        Assert.Equal([r2], await Times("beginDate=2026-01-11&endDate=2026-01-11"));
        Assert.Equal([r3], await Times($"areaId={yard.Id}"));
        // Sales holds only E2, whose records are r2 and r4.
        Assert.Equal([r4, r2], await Times($"departmentId={sales}"));
        // Staff holds only E1: r1, r3 and r5, newest first.
        Assert.Equal([r5, r3, r1], await Times($"employeeTypeId={staff}"));
        var report = await host.GetAsync<List<AccessPersonRecordDto>>($"access-person-record/report-list?departmentId={ops}&beginDate=2026-01-11");
        // Ops is E1's department; r1 on 10 January falls before the begin date, leaving r5 and r3.
        Assert.Equal([r5, r3], report.Select(x => x.RecordTime));
        var today = await host.GetAsync<AccessPersonRecordCountDto>($"access-person-record/today-count?areaId={hall.Id}");
        // In Hall 1 today, r4 at PIN (no direction given) counts as in and r5 at POUT as out,
        // giving 1 and 1.
        Assert.Equal((1, 1), (today.InCount, today.OutCount));

        async Task<IEnumerable<DateTime>> Times(string filter) =>
            (await host.GetAsync<PagedResultDto<AccessPersonRecordDto>>("access-person-record?" + filter)).Items.Select(x => x.RecordTime);
    }

    [Fact]
    public async Task ListWithoutItsPermissionAnswers403()
    {
        // Refusing this one permission blocks both the paged list and the report list.
        var refused = host.ClientWithout("AccessControl.AccessPersonRecord");
        var response = await host.SendAsync(HttpMethod.Get, "access-person-record", client: refused);

        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        var report = await host.SendAsync(HttpMethod.Get, "access-person-record/report-list", client: refused);
        Assert.Equal(HttpStatusCode.Forbidden, report.StatusCode);
    }
}
