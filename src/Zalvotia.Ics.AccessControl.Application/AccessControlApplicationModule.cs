/*
 * Declares the modules this one needs and sets AutoMapper up as its object mapper.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.AccessControl;

[DependsOn(
    typeof(AccessControlDomainModule),
    typeof(AccessControlApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpAutoMapperModule)
)]
[DependsOn(typeof(Zalvotia.Ics.OrganizationUnit.OrganizationUnitDomainModule))]
[DependsOn(typeof(Zalvotia.Ics.Face.FaceApplicationModule))]
public class AccessControlApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Registers a mapper keyed to this module, matching the ObjectMapperContext set in the
        // app-service base class.
        context.Services.AddAutoMapperObjectMapper<AccessControlApplicationModule>();
        Configure<AbpAutoMapperOptions>(options =>
        {
            // With validate true, the mapping configuration of this assembly's profiles is
            // checked, so incomplete maps are reported.
            options.AddMaps<AccessControlApplicationModule>(validate: true);
        });
    }
}
