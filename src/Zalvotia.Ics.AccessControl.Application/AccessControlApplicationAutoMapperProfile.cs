/*
 * Defines the AutoMapper mappings for access-control records, areas, clients, face clients,
 * current and person records, and for employees and vehicles. Entity-to-DTO or entity-to-event
 * maps ignore the display-name fields, so those stay at their defaults after mapping and must be
 * filled elsewhere. Create/update DTO-to-entity maps are validated against the source list, so
 * only DTO members must find a target.
 */
using AutoMapper;
using Zalvotia.Ics.AccessControl.AccessControlAreas;
using Zalvotia.Ics.AccessControl.AccessControlAreas.Dtos;
using Zalvotia.Ics.AccessControl.AccessControlClients;
using Zalvotia.Ics.AccessControl.AccessControlClients.Dtos;
using Zalvotia.Ics.AccessControl.Records;
using Zalvotia.Ics.AccessControl.Records.Dtos;
using Zalvotia.Ics.AccessControl.Records.Etos;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Zalvotia.Ics.OrganizationUnit.Employees.Dtos;
using Zalvotia.Ics.OrganizationUnit.Vehicles;
using Zalvotia.Ics.OrganizationUnit.Vehicles.Dtos;

namespace Zalvotia.Ics.AccessControl;

public class AccessControlApplicationAutoMapperProfile : Profile
{
    public AccessControlApplicationAutoMapperProfile()
    {
        // Ignore keeps AutoMapper configuration validation from reporting these name and phone
        // members as unmapped and leaves them at their default values, so they must be set after
        // mapping.
        CreateMap<AccessRecord, AccessRecordDto>()
            .ForMember(dest => dest.ClientName, options => options.Ignore())
            .ForMember(dest => dest.ClientDirection, options => options.Ignore())
            .ForMember(dest => dest.EmployeeName, options => options.Ignore())
            .ForMember(dest => dest.EmployeeTypeName, options => options.Ignore())
            .ForMember(dest => dest.DepartmentName, options => options.Ignore())
            .ForMember(dest => dest.Phone, options => options.Ignore())
            .ForMember(dest => dest.AreaName, options => options.Ignore());

        // The event map ignores the same seven members as the DTO map above, so a display field
        // added to one should be handled in both lists.
        CreateMap<AccessRecord, AccessRecordEto>()
            .ForMember(dest => dest.ClientName, options => options.Ignore())
            .ForMember(dest => dest.ClientDirection, options => options.Ignore())
            .ForMember(dest => dest.EmployeeName, options => options.Ignore())
            .ForMember(dest => dest.EmployeeTypeName, options => options.Ignore())
            .ForMember(dest => dest.DepartmentName, options => options.Ignore())
            .ForMember(dest => dest.Phone, options => options.Ignore())
            .ForMember(dest => dest.AreaName, options => options.Ignore());
        
        CreateMap<AccessControlArea, AccessControlAreaDto>();
        // MemberList.Source makes validation require that every DTO member maps onto the entity,
        // rather than every entity member having a source, so entity members missing from the DTO
        // are not reported.
        CreateMap<CreateUpdateAccessControlAreaDto, AccessControlArea>(MemberList.Source);

        
        // AreaName is ignored and left at its default after mapping.
        CreateMap<AccessControlClient, AccessControlClientDto>()
        .ForMember(dest => dest.AreaName, options => options.Ignore());
        CreateMap<CreateUpdateAccessControlClientDto, AccessControlClient>(MemberList.Source);

        CreateMap<AccessCurrentRecord, AccessCurrentRecordDto>();
        CreateMap<CreateUpdateAccessCurrentRecordDto, AccessCurrentRecord>(MemberList.Source);

        // BrushName and BrushType are not filled from the current record; they stay at their
        // defaults.
        CreateMap<AccessCurrentRecord, AccessCurrentRecordAllDto>()
            .ForMember(dest => dest.BrushName, options => options.Ignore())
            .ForMember(dest => dest.BrushType, options => options.Ignore());


        CreateMap<AccessControlAreaEmployee, AccessControlAreaEmployeeDto>();
        CreateMap<CreateUpdateAccessControlAreaEmployeeDto, AccessControlAreaEmployee>(MemberList.Source);


        // AreaName and FaceName are ignored, so only the members matching the entity by convention
        // are copied.
        CreateMap<AccessControlFaceClient, AccessControlFaceClientDto>()
    .ForMember(dest => dest.AreaName, options => options.Ignore())
    .ForMember(dest => dest.FaceName, options => options.Ignore());

        CreateMap<CreateUpdateAccessControlFaceClientDto, AccessControlFaceClient>(MemberList.Source);

        
        // The five ignored name members come back at their defaults.
        CreateMap<AccessPersonRecord, AccessPersonRecordDto>()
    .ForMember(x=>x.AreaName, options => options.Ignore())
    .ForMember(x => x.DepartmentName, options => options.Ignore())
    .ForMember(x => x.TypeName, options => options.Ignore())
    .ForMember(x => x.ClientName, options => options.Ignore())
    .ForMember(x => x.EmployeeName, options => options.Ignore());
        CreateMap<CreateUpdateAccessPersonRecordDto, AccessPersonRecord>(MemberList.Source);

        // Employee and Vehicle maps both ignore TypeName and DepartmentName, so those names stay
        // unset after mapping.
        CreateMap<Employee, EmployeeDto>()
            .ForMember(dest => dest.TypeName, options => options.Ignore())
            .ForMember(dest => dest.DepartmentName, options => options.Ignore());
        CreateMap<Vehicle, VehicleDto>()
            .ForMember(dest => dest.TypeName, options => options.Ignore())
            .ForMember(dest => dest.DepartmentName, options => options.Ignore());

    }
}
