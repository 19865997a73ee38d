/*
 * Declares the application module, its dependencies and the AutoMapper setup that the base
 * application service relies on through its object-mapper context.
 */
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Modularity;
using QuaviNia.XTime.Site;

namespace QuaviNia.XTime.AICharacter;

[DependsOn(typeof(AICharacterDomainModule),
    typeof(AICharacterApplicationContractsModule),
    typeof(AbpDddApplicationModule),
    typeof(AbpAutoMapperModule),
    typeof(SiteApplicationModule))]
public class AICharacterApplicationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddAutoMapperObjectMapper<AICharacterApplicationModule>();
        // Registers every Profile found in this module's assembly, and passing false turns off
        // configuration validation.
        Configure<AbpAutoMapperOptions>(options => { options.AddMaps<AICharacterApplicationModule>(false); });
    }
}
