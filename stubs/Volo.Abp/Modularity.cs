// Stand-in for the ABP Framework (Volo.Abp), written from this project's callers: modules, [DependsOn] and the
// conventional registration of each module's assembly.
using System.Reflection;
using Volo.Abp.Application.Services;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.DependencyInjection
{
    public interface ITransientDependency;

    public interface IScopedDependency;
}

namespace Volo.Abp.Modularity
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DependsOnAttribute(params Type[] dependedTypes) : Attribute
    {
        public Type[] DependedTypes { get; } = dependedTypes;
    }

    public class ServiceConfigurationContext(IServiceCollection services)
    {
        public IServiceCollection Services { get; } = services;
    }

    public abstract class AbpModule
    {
        internal ServiceConfigurationContext ServiceConfigurationContext { get; set; }

        /// <summary>
        /// ABP modules also have pre-configure, post-configure and initialization hooks; this stub
        /// has only ConfigureServices, the one hook AddApplication calls.
        /// </summary>
        public virtual void ConfigureServices(ServiceConfigurationContext context)
        {
        }

        protected void Configure<TOptions>(Action<TOptions> configureOptions) where TOptions : class
        {
            ServiceConfigurationContext.Services.Configure(configureOptions);
        }
    }
}

namespace Volo.Abp.Application
{
    public class AbpDddApplicationModule : AbpModule;
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpApplicationServiceCollectionExtensions
    {
        /// <summary>Visits the module and its dependencies once each, dependencies first.</summary>
        public static IServiceCollection AddApplication<TModule>(this IServiceCollection services) where TModule : AbpModule
        {
            var context = new ServiceConfigurationContext(services);
            var assemblies = new HashSet<Assembly>();
            foreach (var moduleType in SortByDependency(typeof(TModule), []))
            {
                var module = (AbpModule)Activator.CreateInstance(moduleType);
                module.ServiceConfigurationContext = context;
                if (assemblies.Add(moduleType.Assembly))
                {
                    AddConventionalServices(services, moduleType.Assembly);
                }
                module.ConfigureServices(context);
            }
            return services;
        }

        private static List<Type> SortByDependency(Type moduleType, List<Type> sorted)
        {
            if (!sorted.Contains(moduleType))
            {
                foreach (var dependedType in moduleType.GetCustomAttributes<DependsOnAttribute>().SelectMany(x => x.DependedTypes))
                {
                    SortByDependency(dependedType, sorted);
                }
                sorted.Add(moduleType);
            }
            return sorted;
        }

        /// <summary>Registers dependency-marked classes and application services as themselves and their interfaces.</summary>
        private static void AddConventionalServices(IServiceCollection services, Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(x => x.IsClass && !x.IsAbstract && !x.IsGenericTypeDefinition))
            {
                ServiceLifetime lifetime;
                if (typeof(IScopedDependency).IsAssignableFrom(type))
                    lifetime = ServiceLifetime.Scoped;
                else if (typeof(ITransientDependency).IsAssignableFrom(type) || typeof(ApplicationService).IsAssignableFrom(type))
                    lifetime = ServiceLifetime.Transient;
                else
                    continue;

                services.Add(new ServiceDescriptor(type, provider =>
                {
                    var service = ActivatorUtilities.CreateInstance(provider, type);
                    if (service is ApplicationService applicationService)
                        applicationService.LazyServiceProvider = provider;
                    return service;
                }, lifetime));
                // Every interface is exposed here, whereas ABP by default exposes the class and
                // only the interfaces named after it by convention, such as IBookService for
                // BookService.
                foreach (var serviceType in type.GetInterfaces())
                {
                    services.Add(new ServiceDescriptor(serviceType, provider => provider.GetRequiredService(type), lifetime));
                }
            }
        }
    }
}
