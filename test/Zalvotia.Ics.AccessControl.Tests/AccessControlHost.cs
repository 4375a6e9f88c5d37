/*
 * Starts the real program in-process on a private SQLite file and gives tests two ways in: HTTP
 * calls under api/app/, and repository reads and writes through a DI scope. The typed send checks
 * for success and parses the JSON body, or returns raw text when asked for a string. The untyped
 * send returns the response as it is, so tests can check refusals and missing records.
 * ClientWithout builds a derived host over the same database with one permission switched off.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Xunit;

namespace Zalvotia.Ics.AccessControl.Tests;

/// <summary>The real program on its own SQLite file, one per test class.</summary>
public class AccessControlHost : WebApplicationFactory<Program>
{
    /// <summary>
    /// A new GUID per fixture instance gives each test class its own file, so rows never leak
    /// between classes.
    /// </summary>
    private readonly string _database = Path.Combine(Path.GetTempPath(), $"access-control-{Guid.NewGuid()}.db");

    protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.ConfigureAppConfiguration(configuration =>
        configuration.AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionStrings:Default"] = "Data Source=" + _database }));

    /// <summary>A client of the same program and database, with one permission refused.</summary>
    public HttpClient ClientWithout(string policyName) => WithWebHostBuilder(builder => builder.ConfigureAppConfiguration(configuration =>
        configuration.AddInMemoryCollection(new Dictionary<string, string> { ["Permissions:" + policyName] = "false" }))).CreateClient();

    /// <summary>
    /// No success check here, so callers can assert 403 or 404 responses; a null body sends no
    /// content at all.
    /// </summary>
    public Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, object body = null, HttpClient client = null) =>
        (client ?? CreateClient()).SendAsync(new HttpRequestMessage(method, "api/app/" + url) { Content = body == null ? null : JsonContent.Create(body) });

    public async Task<T> SendAsync<T>(HttpMethod method, string url, object body = null)
    {
        var response = await SendAsync(method, url, body);
        Assert.True(response.IsSuccessStatusCode, await response.Content.ReadAsStringAsync());
        // Asking for string returns the raw text, which lets callers compare an empty reply with
        // "" instead of parsing it as JSON.
        return typeof(T) == typeof(string) ? (T)(object)await response.Content.ReadAsStringAsync() : await response.Content.ReadFromJsonAsync<T>();
    }

    public Task<T> GetAsync<T>(string url) => SendAsync<T>(HttpMethod.Get, url);

    public Task<T> PostAsync<T>(string url, object body = null) => SendAsync<T>(HttpMethod.Post, url, body);

    /// <summary>Writes as the other parts of the product do, through the repositories.</summary>
    public async Task<T> InsertAsync<T>(T entity) where T : Entity<Guid>
    {
        // The scope is disposed when the method returns, so each insert resolves fresh scoped
        // services.
        using var scope = Services.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<IRepository<T, Guid>>().InsertAsync(entity);
    }

    public async Task<List<T>> ListAsync<T>() where T : Entity<Guid>
    {
        using var scope = Services.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<IRepository<T, Guid>>().GetListAsync();
    }
}
