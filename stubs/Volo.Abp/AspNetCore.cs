// Stand-in for the ABP Framework (Volo.Abp), written from this project's callers: the auto API controllers, which
// serve each application service of an assembly at api/app/{name}, and the JSON error answers.
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Volo.Abp.Application.Services;
using Volo.Abp.Authorization;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Modularity;

namespace Volo.Abp.AspNetCore.Mvc
{
    public class AbpAspNetCoreMvcModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddSingleton<IControllerActivator, ServiceBasedControllerActivator>();
            context.Services.AddControllers(options =>
            {
                options.Filters.Add(new AbpExceptionFilter());
                options.Conventions.Add(new AbpServiceConvention());
            });
        }
    }

    /// <summary>Route: api/app/{class name less AppService}/{method name less Async and its verb word}/{id}, kebab-case.</summary>
    public class AbpServiceConvention : IApplicationModelConvention
    {
        public void Apply(ApplicationModel application)
        {
            foreach (var controller in application.Controllers.Where(x => typeof(ApplicationService).IsAssignableFrom(x.ControllerType)))
            {
                // Replace drops "AppService" wherever it appears in the type name. ABP removes
                // only a trailing AppService, ApplicationService or Service.
                controller.ControllerName = ToKebabCase(controller.ControllerType.Name.Replace("AppService", ""));
                foreach (var action in controller.Actions)
                {
                    var name = action.ActionMethod.Name.Replace("Async", "");
                    // Only these four verb words are known here. ABP also maps Remove to DELETE,
                    // Put to PUT, Add, Insert and Post to POST, and Patch to PATCH; this stub
                    // routes all of those as POST.
                    var verb = new[] { "Get", "Create", "Update", "Delete" }.FirstOrDefault(name.StartsWith);
                    var httpMethod = verb switch { "Get" => "GET", "Update" => "PUT", "Delete" => "DELETE", _ => "POST" };
                    var segment = verb == null ? name : name[verb.Length..];
                    var template = "api/app/" + controller.ControllerName + (segment is "" or "List" ? "" : "/" + ToKebabCase(segment));
                    foreach (var parameter in action.Parameters)
                    {
                        var type = parameter.ParameterType;
                        parameter.BindingInfo = new BindingInfo
                        {
                            BindingSource = parameter.Name == "id" ? BindingSource.Path
                                : type.IsClass && type != typeof(string) && httpMethod is "POST" or "PUT" ? BindingSource.Body : BindingSource.Query
                        };
                        if (parameter.Name == "id")
                            template += "/{id}";
                    }
                    action.Selectors.Clear();
                    action.Selectors.Add(new SelectorModel
                    {
                        AttributeRouteModel = new AttributeRouteModel { Template = template },
                        ActionConstraints = { new HttpMethodActionConstraint([httpMethod]) }
                    });
                }
            }
        }

        private static string ToKebabCase(string name) => Regex.Replace(name, "(?<!^)[A-Z]", "-$0").ToLowerInvariant();
    }

    public class AbpServiceControllerFeatureProvider(Assembly assembly) : IApplicationFeatureProvider<ControllerFeature>
    {
        public void PopulateFeature(IEnumerable<ApplicationPart> parts, ControllerFeature feature)
        {
            foreach (var type in assembly.GetTypes().Where(x => !x.IsAbstract && typeof(ApplicationService).IsAssignableFrom(x)))
                feature.Controllers.Add(type.GetTypeInfo());
        }
    }

    /// <summary>Errors answer {"error":{"message":…}}: user-friendly and refused policy 403, not found 404.</summary>
    public class AbpExceptionFilter : IExceptionFilter
    {
        public void OnException(ExceptionContext context)
        {
            // The exception's own message is sent even for a 500. By default, ABP replaces the
            // details of an exception that is not user-friendly with a generic message.
            context.Result = new ObjectResult(new { error = new { message = context.Exception.Message } })
            {
                StatusCode = context.Exception switch
                {
                    EntityNotFoundException => 404,
                    UserFriendlyException or AbpAuthorizationException => 403,
                    _ => 500
                }
            };
            context.ExceptionHandled = true;
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class AbpConventionalControllerExtensions
    {
        /// <summary>Serves every application service of the assembly as a controller.</summary>
        public static IServiceCollection AddConventionalControllers(this IServiceCollection services, Assembly assembly)
        {
            services.AddMvcCore().PartManager.FeatureProviders.Add(new Volo.Abp.AspNetCore.Mvc.AbpServiceControllerFeatureProvider(assembly));
            return services;
        }
    }
}
