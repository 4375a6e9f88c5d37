/*
 * Drives the current-record API end to end against a shared host. One test creates, updates,
 * reads, lists and deletes a record. The other seeds an area, a controller, an employee, a vehicle
 * and six brushes, then checks which brushes the all-list reports.
 */
using System.Net;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zalvotia.Ics.AccessControl.AccessControlAreas.Dtos;
using Zalvotia.Ics.AccessControl.AccessControlClients.Dtos;
using Zalvotia.Ics.AccessControl.Enum;
using Zalvotia.Ics.AccessControl.Records.Dtos;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Zalvotia.Ics.OrganizationUnit.Vehicles;

namespace Zalvotia.Ics.AccessControl.Tests;

/// <summary>
/// Both tests share one fixture and so one database.
/// </summary>
public class AccessCurrentRecordTests(AccessControlHost host) : IClassFixture<AccessControlHost>
{
    [Fact]
    public async Task CreateUpdateGetListAndDelete()
    {
        var record = await host.PostAsync<AccessCurrentRecordDto>("access-current-record", new { inClientNo = "K0", brushNo = "RY0" });

        await host.SendAsync<AccessCurrentRecordDto>(HttpMethod.Put, $"access-current-record/{record.Id}", new { inClientNo = "K0", brushNo = "RY00" });
        Assert.Equal("RY00", (await host.GetAsync<AccessCurrentRecordDto>($"access-current-record/{record.Id}")).BrushNo);
        Assert.Contains((await host.GetAsync<PagedResultDto<AccessCurrentRecordDto>>("access-current-record")).Items, x => x.Id == record.Id);
        // Read as a string because a delete may answer with an empty body.
        await host.SendAsync<string>(HttpMethod.Delete, $"access-current-record/{record.Id}");
        // The untyped send is used because a 404 would fail the typed send's success check.
        Assert.Equal(HttpStatusCode.NotFound, (await host.SendAsync(HttpMethod.Get, $"access-current-record/{record.Id}")).StatusCode);
    }

    [Fact]
    public async Task AllListTellsWhoBrushedInTheLastDayAtKnownControllers()
    {
        var area = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Dock" });
        await host.PostAsync<AccessControlClientDto>("access-control-client", new { code = "K1", areaId = area.Id });
        await host.InsertAsync(new Employee { Code = "RY5", Name = "Sun" });
        await host.InsertAsync(new Vehicle { Code = "V5", Name = "Van" });
        // Of the six brushes, V5 at 30 hours is older than a day and RY5 at K9 hits no known
        // controller, so the list keeps RY5, V5, RY6 and XX9.
        foreach (var (clientNo, brushNo, hoursAgo) in new[] { ("K1", "RY5", 1), ("K1", "V5", 2), ("K1", "RY6", 3), ("K1", "XX9", 4), ("K1", "V5", 30), ("K9", "RY5", 1) })
            await host.PostAsync<AccessCurrentRecordDto>("access-current-record", new { inClientNo = clientNo, brushNo, inClientTime = DateTime.Now.AddHours(-hoursAgo) });

        var all = await host.GetAsync<List<AccessCurrentRecordAllDto>>("access-current-record/all-list");

        // RY6 and XX9 match no inserted employee or vehicle, so their names are null, yet RY6 is
        // still typed as personnel and XX9 as vehicle; sorting makes the check ignore server
        // order.
        Assert.Equal([("RY5", "Sun", AccessControlBrushTypeEnum.Personnel), ("RY6", null, AccessControlBrushTypeEnum.Personnel),
                ("V5", "Van", AccessControlBrushTypeEnum.Vehicle), ("XX9", null, AccessControlBrushTypeEnum.Vehicle)],
            all.Select(x => (x.BrushNo, x.BrushName, x.BrushType)).OrderBy(x => x.BrushNo));
        // Each entry carries the area of controller K1.
        Assert.All(all, x => Assert.Equal(area.Id, x.AreaId));
    }
}
