using System.Net;
using Volo.Abp.Application.Dtos;
using Xunit;
using Zalvotia.Ics.AccessControl.AccessControlAreas.Dtos;

namespace Zalvotia.Ics.AccessControl.Tests;

public class AccessControlAreaTests(AccessControlHost host) : IClassFixture<AccessControlHost>
{
    [Fact]
    public async Task AllListAnswersTheAreasOrderedByIndex()
    {
        await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Gate A", index = 2 });
        await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Gate B", index = 1 });

        var areas = await host.GetAsync<List<AccessControlAreaDto>>("access-control-area/all-list");

        Assert.Equal(["Gate B", "Gate A"], areas.Where(x => x.Name.StartsWith("Gate")).Select(x => x.Name));
    }

    [Fact]
    public async Task CreateWithoutItsPermissionAnswers403()
    {
        var response = await host.SendAsync(HttpMethod.Post, "access-control-area", new { name = "Refused" },
            host.ClientWithout("AccessControl.AccessControlArea.Create"));

        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        Assert.Contains("AccessControl.AccessControlArea.Create", await response.Content.ReadAsStringAsync());
    }
}
