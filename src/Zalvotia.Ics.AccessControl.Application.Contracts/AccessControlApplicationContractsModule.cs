/*
 * Declares the ABP module of the access control contracts; it configures nothing.
 */
using Volo.Abp.Modularity;

namespace Zalvotia.Ics.AccessControl;

public class AccessControlApplicationContractsModule : AbpModule;
