/*
 * Base for application services that sets the localization resource and the object-mapper context
 * used by mapping calls in derived services.
 */
using QuaviNia.XTime.AICharacter.Localization;
using Volo.Abp.Application.Services;

namespace QuaviNia.XTime.AICharacter;

/* Inherit your application services from this class.
 */
public abstract class AICharacterAppService : ApplicationService
{
    protected AICharacterAppService()
    {
        LocalizationResource = typeof(AICharacterResource);
        ObjectMapperContext = typeof(AICharacterApplicationModule);
    }
}
