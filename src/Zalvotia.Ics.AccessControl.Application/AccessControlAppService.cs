/*
 * Shared base for this module's application services, fixing localization and mapping in its
 * constructor.
 */
using Zalvotia.Ics.AccessControl.Localization;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.AccessControl;

/* Inherit your application services from this class.
 */
public abstract class AccessControlAppService : ApplicationService
{
    protected AccessControlAppService()
    {
        LocalizationResource = typeof(AccessControlResource);
        // Object mapping resolves through the mapper registered for this application module.
        ObjectMapperContext = typeof(AccessControlApplicationModule);
    }
}
