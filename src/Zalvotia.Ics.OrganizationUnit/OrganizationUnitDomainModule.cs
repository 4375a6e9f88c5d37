using Volo.Abp.Modularity;

namespace Zalvotia.Ics.OrganizationUnit;

/// <summary>The parts of the OrganizationUnit module that access control reads; its data is written by that module.</summary>
public class OrganizationUnitDomainModule : AbpModule;
