/*
 * Wires EF Core for the access control back end. The module registers AccessControlDbContext on
 * SQLite with the Default connection string. The context maps this module's entities together with
 * the OrganizationUnit and Face entities it reads, so all of them live in one database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;
using Zalvotia.Ics.AccessControl.AccessControlAreas;
using Zalvotia.Ics.AccessControl.AccessControlClients;
using Zalvotia.Ics.AccessControl.Records;
using Zalvotia.Ics.Face;
using Zalvotia.Ics.Face.Clients;
using Zalvotia.Ics.Face.Xzteco.Custs;
using Zalvotia.Ics.Face.Xzteco.Devs;
using Zalvotia.Ics.OrganizationUnit;
using Zalvotia.Ics.OrganizationUnit.Departments;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Zalvotia.Ics.OrganizationUnit.Vehicles;

namespace Zalvotia.Ics.AccessControl.EntityFrameworkCore;

/// <summary>
/// Depending on these modules runs their ConfigureServices ahead of this one.
/// </summary>
[DependsOn(typeof(AccessControlDomainModule), typeof(OrganizationUnitDomainModule), typeof(FaceApplicationModule))]
public class AccessControlEntityFrameworkCoreModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddDbContext<AccessControlDbContext>((provider, options) =>
            options.UseSqlite(provider.GetRequiredService<IConfiguration>().GetConnectionString("Default")));
    }
}

/// <summary>Every table this back end reads or writes: its own, and those of the OrganizationUnit and Face modules that it uses.</summary>
public class AccessControlDbContext(DbContextOptions<AccessControlDbContext> options) : DbContext(options)
{
    protected override void OnModelCreating(ModelBuilder builder)
    {
        // Each type in this list is mapped by convention. An entity that is neither in the list
        // nor configured below has no table, and a repository over it fails at its first query.
        // AccessControlAreaEmployee is mapped below together with its filter.
        foreach (var entityType in new[]
                 {
                     typeof(AccessControlArea), typeof(AccessControlClient), typeof(AccessControlFaceClient), typeof(AccessRecord),
                     typeof(AccessPersonRecord), typeof(AccessCurrentRecord), typeof(Employee), typeof(EmployeeType), typeof(Department),
                     typeof(Vehicle), typeof(FaceClient), typeof(XztecoCust), typeof(XztecoDevCust)
                 })
        {
            builder.Entity(entityType);
        }
        // Every query on this set, including the repository's GetAllListAsync, leaves out rows
        // whose IsDeleted is true.
        builder.Entity<AccessControlAreaEmployee>().HasQueryFilter(x => !x.IsDeleted);
    }
}
