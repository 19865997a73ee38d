using QuaviNia.XTime.AICharacter;
using QuaviNia.XTime.AICharacter.EntityFrameworkCore;
using Volo.Abp.Modularity;

namespace QuaviNia.XTime.AICharacter.Host;

/// <summary>
/// The modules that the host boots: the application layer and its data layer.
/// </summary>
[DependsOn(typeof(AICharacterApplicationModule), typeof(AICharacterEntityFrameworkCoreModule))]
public class HostModule : AbpModule
{
}
