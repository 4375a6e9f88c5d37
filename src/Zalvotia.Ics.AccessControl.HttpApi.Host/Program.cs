/*
 * Starts the host from the root module and creates the database schema before serving requests.
 */
using Zalvotia.Ics.AccessControl;
using Zalvotia.Ics.AccessControl.EntityFrameworkCore;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddApplication<AccessControlHttpApiHostModule>();
var app = builder.Build();
using (var scope = app.Services.CreateScope())
{
    // EnsureCreated leaves an existing database as it is.
    scope.ServiceProvider.GetRequiredService<AccessControlDbContext>().Database.EnsureCreated();
}
app.MapControllers();
app.Run();

public partial class Program;
