/*
 * Resolves the access-control IFaceModuleProvider in a service scope and checks its settings, the
 * area face groups and their face clients.
 */
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Zalvotia.Ics.AccessControl.AccessControlAreas.Dtos;
using Zalvotia.Ics.Face.Clients;
using Zalvotia.Ics.Face.Units;

namespace Zalvotia.Ics.AccessControl.Tests;

public class AccessControlFaceModuleProviderTests(AccessControlHost host) : IClassFixture<AccessControlHost>
{
    [Fact]
    public async Task ProvidesTheSettingsTheAreaFaceGroupsAndTheirFaceClients()
    {
        Guid grouped = Guid.NewGuid(), other = Guid.NewGuid();
        await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Grouped", faceGroupId = grouped });
        await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Plain" });
        // Only the first face client is in a group an area uses; one is in another group and one
        // has none.
        var face = await host.InsertAsync(new FaceClient { GroupId = grouped });
        await host.InsertAsync(new FaceClient { GroupId = other });
        await host.InsertAsync(new FaceClient());

        using var scope = host.Services.CreateScope();
        var provider = scope.ServiceProvider.GetRequiredService<IFaceModuleProvider>();
        var settings = await provider.GetSettingsAsync();

        // Temperature and KQ export shown, health hidden.
        Assert.Equal((true, false, true), (settings.TemperatureVisible, settings.HealthVisible, settings.KQExportVisible));
        // Plain has no group, so only Grouped's is listed.
        Assert.Equal([grouped], await provider.GetClientGroupIdListAsync());
        Assert.Equal([face.Id], await provider.GetClientListAsync());
    }
}
