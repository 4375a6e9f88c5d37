/*
 * Checks the area endpoints over HTTP: create, update, get, delete, the unpaged all-list and the
 * paged list, both ordered by Index, and the 403 reply when the create permission is missing. One
 * host serves all tests of this class, so assertions look only at their own areas or compare pages
 * of one list.
 */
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

        // Gate B has the lower index, so it comes first though created second; the prefix filter
        // drops other tests' areas.
        Assert.Equal(["Gate B", "Gate A"], areas.Where(x => x.Name.StartsWith("Gate")).Select(x => x.Name));
    }

    [Fact]
    public async Task CreateWithoutItsPermissionAnswers403()
    {
        var response = await host.SendAsync(HttpMethod.Post, "access-control-area", new { name = "Refused" },
            host.ClientWithout("AccessControl.AccessControlArea.Create"));

        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        // The reply body names the refused policy.
        Assert.Contains("AccessControl.AccessControlArea.Create", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task UpdateGetDeleteAndPagedListSortedByIndex()
    {
        var north = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "North", index = 9 });
        var south = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "South", index = 8 });
        await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "West", index = 5 });

        await host.SendAsync<AccessControlAreaDto>(HttpMethod.Put, $"access-control-area/{north.Id}", new { name = "North 2", index = 3 });
        Assert.Equal("North 2", (await host.GetAsync<AccessControlAreaDto>($"access-control-area/{north.Id}")).Name);
        // maxResultCount=100 lifts the default page size of 10, so the page holds every area, and
        // its order must match sorting by Index.
        var page = await host.GetAsync<PagedResultDto<AccessControlAreaDto>>("access-control-area?maxResultCount=100");
        Assert.Equal(page.Items.OrderBy(x => x.Index).Select(x => x.Id), page.Items.Select(x => x.Id));
        // Skipping one and taking one must give the second item of the full list with the same
        // TotalCount, which counts before paging.
        var second = await host.GetAsync<PagedResultDto<AccessControlAreaDto>>("access-control-area?skipCount=1&maxResultCount=1");
        Assert.Equal(page.TotalCount, second.TotalCount);
        Assert.Equal(page.Items[1].Id, Assert.Single(second.Items).Id);

        await host.SendAsync<string>(HttpMethod.Delete, $"access-control-area/{south.Id}");
        // After the delete, reading the area by id answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await host.SendAsync(HttpMethod.Get, $"access-control-area/{south.Id}")).StatusCode);
    }
}
