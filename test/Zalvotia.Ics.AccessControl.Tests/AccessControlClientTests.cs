/*
 * Checks the endpoints for access controllers and face devices over HTTP: creating, updating,
 * reading and deleting them, their lists filtered by area and filled with area and face names, the
 * binding of a face client to the device that uses it, and the refusal of a face-device code
 * another device holds. IClassFixture shares one host among these tests; only the first makes
 * controllers, so its unfiltered all-list counts are exact.
 */
using System.Net;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zalvotia.Ics.AccessControl.AccessControlAreas.Dtos;
using Zalvotia.Ics.AccessControl.AccessControlClients;
using Zalvotia.Ics.AccessControl.AccessControlClients.Dtos;
using Zalvotia.Ics.Face.Clients;

namespace Zalvotia.Ics.AccessControl.Tests;

public class AccessControlClientTests(AccessControlHost host) : IClassFixture<AccessControlHost>
{
    [Fact]
    public async Task ControllersListByAreaWithAreaNames()
    {
        var east = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "East" });
        var west = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "West" });
        await host.PostAsync<AccessControlClientDto>("access-control-client", new { code = "C1", name = "Door 1", areaId = east.Id });
        // Direction 1 is the second ClientRecordDirection value, Out; the other controllers send
        // no direction.
        var door2 = await host.PostAsync<AccessControlClientDto>("access-control-client", new { code = "C2", name = "Door 2", areaId = west.Id, direction = 1 });
        await host.PostAsync<AccessControlClientDto>("access-control-client", new { code = "C3", name = "Door 3", areaId = east.Id });

        var eastPage = await host.GetAsync<PagedResultDto<AccessControlClientDto>>($"access-control-client?areaId={east.Id}");
        Assert.Equal(["C1", "C3"], eastPage.Items.Select(x => x.Code).Order());
        // Every controller listed for the east area carries that area's name.
        Assert.All(eastPage.Items, x => Assert.Equal("East", x.AreaName));
        // %20 encodes the space in "areaName desc". The check compares area ids, not names: the
        // items must come in descending ordinal order of each AreaId as upper-case text.
        var sorted = await host.GetAsync<PagedResultDto<AccessControlClientDto>>("access-control-client?sorting=areaName%20desc");
        Assert.Equal(sorted.Items.Select(x => x.AreaId.ToString().ToUpperInvariant()).OrderDescending(StringComparer.Ordinal),
            sorted.Items.Select(x => x.AreaId.ToString().ToUpperInvariant()));
        var all = await host.GetAsync<List<AccessControlClientDto>>("access-control-client/all-list");
        // all-list is unpaged and unfiltered, so it returns all three controllers with their area
        // names.
        Assert.Equal(["East", "East", "West"], all.Select(x => x.AreaName).Order());

        // The update sends no direction.
        await host.SendAsync<AccessControlClientDto>(HttpMethod.Put, $"access-control-client/{door2.Id}", new { code = "C2", name = "Door 2b", areaId = west.Id });
        Assert.Equal("Door 2b", (await host.GetAsync<AccessControlClientDto>($"access-control-client/{door2.Id}")).Name);
        await host.SendAsync<string>(HttpMethod.Delete, $"access-control-client/{door2.Id}");
        // Only two controllers remain after the delete.
        Assert.Equal(2, (await host.GetAsync<List<AccessControlClientDto>>("access-control-client/all-list")).Count);
    }

    [Fact]
    public async Task FaceDevicesBindTheirFaceClientAndListWithNames()
    {
        var lobby = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Lobby" });
        var yard = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Yard" });
        var face = await host.InsertAsync(new FaceClient { Name = "Face 1" });
        // Both devices use the same face client, in different areas.
        var device = await host.PostAsync<AccessControlFaceClientDto>("access-control-face-client", new { code = "FD1", areaId = lobby.Id, faceId = face.Id });
        await host.PostAsync<AccessControlFaceClientDto>("access-control-face-client", new { code = "FD2", areaId = yard.Id, faceId = face.Id });

        // The area filter leaves only FD1, listed with its area's and its face client's names.
        var page = await host.GetAsync<PagedResultDto<AccessControlFaceClientDto>>($"access-control-face-client?areaId={lobby.Id}");
        var listed = Assert.Single(page.Items);
        Assert.Equal(("FD1", "Lobby", "Face 1"), (listed.Code, listed.AreaName, listed.FaceName));

        // Moving the device to the yard changes its AreaId, and the face client then points back
        // at the device: ModuleCode is AccessControl and ModuleClientId is the device id.
        await host.SendAsync<AccessControlFaceClientDto>(HttpMethod.Put, $"access-control-face-client/{device.Id}", new { code = "FD1", areaId = yard.Id, faceId = face.Id });
        Assert.Equal(yard.Id, (await host.GetAsync<AccessControlFaceClientDto>($"access-control-face-client/{device.Id}")).AreaId);
        var bound = Assert.Single(await host.ListAsync<FaceClient>(), x => x.Id == face.Id);
        Assert.Equal(("AccessControl", device.Id), (bound.ModuleCode, bound.ModuleClientId));
        await host.SendAsync<string>(HttpMethod.Delete, $"access-control-face-client/{device.Id}");
        // After the delete, reading the device answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await host.SendAsync(HttpMethod.Get, $"access-control-face-client/{device.Id}")).StatusCode);
    }

    [Fact]
    public async Task CreateAndUpdateRefuseACodeThatAnotherFaceDeviceHolds()
    {
        var face = await host.InsertAsync(new FaceClient { Name = "Face 2" });
        // These devices name no area; only the code matters to the check.
        await host.PostAsync<AccessControlFaceClientDto>("access-control-face-client", new { code = "FD3", faceId = face.Id });
        var device = await host.PostAsync<AccessControlFaceClientDto>("access-control-face-client", new { code = "FD4", faceId = face.Id });

        // Renaming FD4 to FD3 takes a code another device holds, so the update answers 403 with a
        // message that names the code.
        var response = await host.SendAsync(HttpMethod.Put, $"access-control-face-client/{device.Id}", new { code = "FD3", faceId = face.Id });

        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        Assert.Contains("设备号[FD3]被点用", await response.Content.ReadAsStringAsync());

        // Creating another FD3 is refused the same way, and FD3 stays on exactly one device.
        var created = await host.SendAsync(HttpMethod.Post, "access-control-face-client", new { code = "FD3", faceId = face.Id });

        Assert.Equal(HttpStatusCode.Forbidden, created.StatusCode);
        Assert.Single(await host.ListAsync<AccessControlFaceClient>(), x => x.Code == "FD3");
    }
}
