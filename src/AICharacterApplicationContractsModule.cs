/*
 * An ABP module with no configuration and no declared dependencies.
 */
using Volo.Abp.Modularity;

namespace QuaviNia.XTime.AICharacter;

public class AICharacterApplicationContractsModule : AbpModule
{
}
