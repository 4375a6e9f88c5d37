using Volo.Abp.Modularity;

namespace Zalvotia.Ics.AccessControl
{
    public class AccessControlDomainModule : AbpModule;

    /// <summary>Which way an access controller lets people through.</summary>
    public enum ClientRecordDirection
    {
        In,
        Out
    }
}

namespace Zalvotia.Ics.AccessControl.Localization
{
    public class AccessControlResource;
}
