/*
 * Registers AutoMapper as ABP's object mapper and adds the profiles of this assembly, so
 * ObjectMapper.Map in the Face app services finds the maps in FaceApplicationAutoMapperProfile.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.AutoMapper;
using Volo.Abp.Modularity;
using Zalvotia.Ics.Face.Clients;
using Zalvotia.Ics.Face.Xzteco.Custs;
using Zalvotia.Ics.Face.Xzteco.Custs.Dtos;
using Zalvotia.Ics.Face.Xzteco.Devs;
using Zalvotia.Ics.Face.Xzteco.Devs.Dtos;

namespace Zalvotia.Ics.Face;

/// <summary>The parts of the Face module that access control calls: face clients and the Xzteco device sync records.</summary>
[DependsOn(typeof(AbpAutoMapperModule))]
public class FaceApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<FaceApplicationModule>();
        Configure<AbpAutoMapperOptions>(options => options.AddMaps<FaceApplicationModule>());
    }
}

public class FaceApplicationAutoMapperProfile : Profile
{
    public FaceApplicationAutoMapperProfile()
    {
        // Each map copies properties by name. If a pair is missing here, the matching
        // ObjectMapper.Map call throws.
        CreateMap<FaceClient, FaceClientDto>();
        CreateMap<CreateXztecoCustDto, XztecoCust>();
        CreateMap<CreateXztecoDevCustDto, XztecoDevCust>();
    }
}
