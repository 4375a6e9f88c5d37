// Stand-in for the ABP Framework (Volo.Abp), written from this project's callers: the object mapper on AutoMapper,
// built from the profiles of the assemblies added with AddMaps; validate asserts those profiles' maps valid.
using System.Reflection;
using AutoMapper;
using AutoMapper.Internal;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Volo.Abp.Modularity;
using Volo.Abp.ObjectMapping;

namespace Volo.Abp.ObjectMapping
{
    public interface IObjectMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);
        TDestination Map<TSource, TDestination>(TSource source, TDestination destination);
    }
}

namespace Volo.Abp.AutoMapper
{
    /// <summary>
    /// Empty here, unlike ABP's module, which registers the AutoMapper object mapper itself.
    /// </summary>
    public class AbpAutoMapperModule : AbpModule;

    public class AbpAutoMapperOptions
    {
        public Dictionary<Assembly, bool> Assemblies { get; } = [];

        public void AddMaps<TModule>(bool validate = false)
        {
            Assemblies[typeof(TModule).Assembly] = validate;
        }
    }

    public class AutoMapperObjectMapper : IObjectMapper
    {
        private readonly IMapper _mapper;

        public AutoMapperObjectMapper(IOptions<AbpAutoMapperOptions> options)
        {
            var configuration = new MapperConfiguration(x => x.AddMaps(options.Value.Assemblies.Keys));
            foreach (var profile in options.Value.Assemblies.Where(x => x.Value).SelectMany(x => x.Key.GetTypes()).Where(typeof(Profile).IsAssignableFrom))
                configuration.Internal().AssertConfigurationIsValid(profile.FullName);
            _mapper = configuration.CreateMapper();
        }

        public TDestination Map<TSource, TDestination>(TSource source) => _mapper.Map<TSource, TDestination>(source);

        public TDestination Map<TSource, TDestination>(TSource source, TDestination destination) => _mapper.Map(source, destination);
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpAutoMapperServiceCollectionExtensions
    {
        /// <summary>
        /// TContext is ignored and the plain IObjectMapper is registered, whereas ABP registers a
        /// context-specific IObjectMapper&lt;TContext&gt; instead.
        /// </summary>
        public static IServiceCollection AddAutoMapperObjectMapper<TContext>(this IServiceCollection services)
        {
            services.TryAddSingleton<IObjectMapper, Volo.Abp.AutoMapper.AutoMapperObjectMapper>();
            return services;
        }
    }
}
