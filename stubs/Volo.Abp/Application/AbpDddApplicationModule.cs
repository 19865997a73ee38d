// Stand-in for Volo.Abp.Ddd.Application's module (not served here). Application services are
// registered by convention, and their service provider is handed to them as ABP's property
// injection does.
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Services;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Application;

public class AbpDddApplicationModule : AbpModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddConventionalRegistrar(new ApplicationServiceConventionalRegistrar());
    }
}

public class ApplicationServiceConventionalRegistrar : ConventionalRegistrarBase
{
    public override void AddType(IServiceCollection services, Type type)
    {
        if (!typeof(ApplicationService).IsAssignableFrom(type) || IsConventionalRegistrationDisabled(type))
        {
            return;
        }
        foreach (var serviceType in GetExposedServiceTypes(type).Distinct())
        {
            services.AddTransient(serviceType, provider =>
            {
                var service = (ApplicationService)ActivatorUtilities.CreateInstance(provider, type);
                service.LazyServiceProvider = provider.GetRequiredService<IAbpLazyServiceProvider>();
                return service;
            });
        }
    }
}
