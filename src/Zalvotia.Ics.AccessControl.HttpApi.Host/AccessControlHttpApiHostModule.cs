/*
 * Root module of the web host; its dependencies configure the application, EF Core and MVC first.
 * It then serves the application services of the application module's assembly as controllers.
 */
using Volo.Abp.AspNetCore.Mvc;
using Volo.Abp.Modularity;
using Zalvotia.Ics.AccessControl.EntityFrameworkCore;

namespace Zalvotia.Ics.AccessControl;

[DependsOn(typeof(AccessControlApplicationModule), typeof(AccessControlEntityFrameworkCoreModule), typeof(AbpAspNetCoreMvcModule))]
public class AccessControlHttpApiHostModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddConventionalControllers(typeof(AccessControlApplicationModule).Assembly);
    }
}
