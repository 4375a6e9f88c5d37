/*
 * Manages which employees are linked to an access-control area. It creates or removes one
 * area–employee pair and pages through the employees who are, or are not, linked to an area.
 * Create and delete find the pair by AreaId and EmployeeId together, so each pair is treated as a
 * single record. Both list methods collect the linked employee ids, filter the employee query by
 * those ids and by optional department, type and text filters, count the result, then sort and
 * page it. MapToGetListOutputDtosAsync then adds type and department names to the page. Each
 * public method other than the constructor checks a permission policy before doing anything else.
 */
using Zalvotia.Ics.AccessControl.AccessControlAreas.Dtos;
using Zalvotia.Ics.OrganizationUnit.Departments;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Zalvotia.Ics.OrganizationUnit.Employees.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;

namespace Zalvotia.Ics.AccessControl.AccessControlAreas
{
    /// <summary>
    /// 出入权限
    /// </summary>
    public class AccessControlAreaEmployeeAppService : ReadOnlyAppService
        <AccessControlAreaEmployee, AccessControlAreaEmployeeDto, Guid,
        AccessControlAreaEmployeePagedAndSortedResultRequestDto>, IAccessControlAreaEmployeeAppService
    {
        private readonly IAccessControlAreaEmployeeRepository _repository;
        private readonly IEmployeeRepository _employeeRepository;
        private readonly IEmployeeTypeRepository _employeeTypeRepository;
        private readonly IDepartmentRepository _departmentRepository;
        /// <summary>
        /// Create and Delete check GetPolicyName, while both list methods check GetListPolicyName.
        /// Because both hold the same string, one permission covers all four operations.
        /// </summary>
        protected override string GetPolicyName { get; set; } 
            = "AccessControl.AccessControlAreaEmployee";
        protected override string GetListPolicyName { get; set; } 
            = "AccessControl.AccessControlAreaEmployee";
        public AccessControlAreaEmployeeAppService(IAccessControlAreaEmployeeRepository repository,
            IEmployeeRepository employeeRepository,
            IEmployeeTypeRepository employeeTypeRepository,
            IDepartmentRepository departmentRepository) : base(repository)
        {
            _repository = repository;
            _employeeRepository = employeeRepository;
            _employeeTypeRepository = employeeTypeRepository;
            _departmentRepository = departmentRepository;
        }

        public virtual async Task<AccessControlAreaEmployeeDto> CreateAsync(CreateUpdateAccessControlAreaEmployeeDto input)
        {
            await CheckPolicyAsync(GetPolicyName);
            // The pair of AreaId and EmployeeId is the lookup key, so creating an existing pair
            // does not insert a duplicate row.
            var entity = await _repository.FindAsync(x => x.AreaId==input.AreaId && x.EmployeeId==input.EmployeeId);
            if (entity == null)
            {
                entity = ObjectMapper.Map<CreateUpdateAccessControlAreaEmployeeDto, AccessControlAreaEmployee>(input);
                // The new link takes the caller's current tenant, which is null when no tenant is
                // active.
                entity.TenantId = CurrentTenant.Id;
               entity= await _repository.InsertAsync(entity);
            }
            else {

                // The existing link is passed to UpdateAsync exactly as it was found; nothing from
                // input is copied onto it.
                entity = await _repository.UpdateAsync(entity);
            }
            return await MapToGetListOutputDtoAsync(entity);
        }
        public virtual async Task DeleteAsync(CreateUpdateAccessControlAreaEmployeeDto input) {
            await CheckPolicyAsync(GetPolicyName);

            var entity = await _repository.FindAsync(x => x.AreaId == input.AreaId && x.EmployeeId == input.EmployeeId);
            // Deleting a pair that does not exist does nothing and raises no error.
            if (entity!=null) {
                await _repository.DeleteAsync(entity);
            }

        }
        /// <summary>
        /// 获取已选择人员
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task<PagedResultDto<EmployeeDto>> GetEmployeeListAsync(AccessControlAreaEmployeePagedAndSortedResultRequestDto input)
        {
            await CheckPolicyAsync(GetListPolicyName);

            // OrderBy below parses this string as a dynamic sort expression, so a missing value
            // falls back to sorting by id.
            if (string.IsNullOrEmpty(input.Sorting))
            {
                input.Sorting = "id";
            }
            // These are the links the repository returns for the requested area. Only their
            // EmployeeId values are used, to restrict the employee query.
            var items = await _repository.GetAllListAsync(input.AreaId);
            var employeeIds = items.Select(item => item.EmployeeId).ToArray();
            var query = await _employeeRepository.GetQueryableAsync();
            // This keeps only employees linked to the area. An area with no links yields an empty
            // page and a total of 0.
            query = query.Where(x => employeeIds.Contains(x.Id));
           // Guid.Empty in DepartmentId or TypeId turns that filter off. A non-empty QueryString
           // matches any employee whose Name, Phone, IdCard or CardNo contains it as a substring.
           query= query.WhereIf(input.DepartmentId != Guid.Empty, x => x.DepartmentId == input.DepartmentId)
              .WhereIf(input.TypeId != Guid.Empty, x => x.TypeId == input.TypeId)
              .WhereIf(!string.IsNullOrEmpty(input.QueryString), x => x.Name.Contains(input.QueryString)
              || x.Phone.Contains(input.QueryString) || x.IdCard.Contains(input.QueryString)
              || x.CardNo.Contains(input.QueryString));;
            // The count is taken before sorting and paging, so it covers every filtered row. For
            // example, with 25 matches, SkipCount 20 and MaxResultCount 10, totalCount is 25 and
            // the page holds 5 employees.
            var totalCount= query.Count(); 
                query=query.OrderBy(input.Sorting)
                    .Skip(input.SkipCount)
                    .Take(input.MaxResultCount);
            var list=query.ToList();
            var dtos = await MapToGetListOutputDtosAsync(list);
            return new PagedResultDto<EmployeeDto>(totalCount, dtos); 
        }
        /// <summary>
        /// 获取选择人员列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public virtual async Task<PagedResultDto<EmployeeDto>> GetNotSelectEmployeeListAsync(AccessControlAreaEmployeePagedAndSortedResultRequestDto input) {
            await CheckPolicyAsync(GetListPolicyName);
            if (string.IsNullOrEmpty(input.Sorting))
            {
                input.Sorting = "id";
            }
            var items = await _repository.GetAllListAsync(input.AreaId);
            var employeeIds = items.Select(item => item.EmployeeId).ToArray();
            var query = await _employeeRepository.GetQueryableAsync();
            // This is the inverse of the selected list: only employees not linked to the area
            // remain. Apart from that, the filters, count and paging are the same.
            query = query.Where(x => !employeeIds.Contains(x.Id));
             query = query.WhereIf(input.DepartmentId != Guid.Empty, x => x.DepartmentId == input.DepartmentId)
                  .WhereIf(input.TypeId != Guid.Empty, x => x.TypeId == input.TypeId)
                  .WhereIf(!string.IsNullOrEmpty(input.QueryString), x =>x.Name.Contains(input.QueryString)
                  || x.Phone.Contains(input.QueryString) || x.IdCard.Contains(input.QueryString)
                  || x.CardNo.Contains(input.QueryString));
            var totalCount = query.Count(); 
               query =query.OrderBy(input.Sorting)
                    .Skip(input.SkipCount)
                    .Take(input.MaxResultCount);
            var list = query.ToList(); 
            
            var dtos = await MapToGetListOutputDtosAsync(list);
            return new PagedResultDto<EmployeeDto>(totalCount, dtos);
           
        }

        /// <summary>
        /// Builds employee DTOs and adds the names of their types and departments.
        /// </summary>
        protected virtual async Task<List<EmployeeDto>> MapToGetListOutputDtosAsync(
            List<Employee> entities)
        {

            // Every employee type and department is loaded once per call, then looked up in memory
            // for each employee on the page.
            var employeeTypeList = await _employeeTypeRepository.GetListAsync();
            var departmentList = await _departmentRepository.GetListAsync();
           var  dtos=new List<EmployeeDto>();
            foreach (var entity in entities)
            {
                var dto= ObjectMapper.Map<Employee, EmployeeDto>(entity);
                // An employee whose TypeId or DepartmentId is Guid.Empty, or has no match in the
                // loaded lists, keeps whatever name the mapper produced.
                if (dto.TypeId != Guid.Empty)
                {
                    var type = employeeTypeList.FirstOrDefault(x => x.Id == dto.TypeId);
                    if (type != null)
                    {
                        dto.TypeName = type.Name;
                    }
                }
                if (dto.DepartmentId != Guid.Empty)
                {
                    var dept = departmentList.FirstOrDefault(x => x.Id == dto.DepartmentId);
                    if (dept != null)
                    {
                        dto.DepartmentName = dept.Name;
                    }
                }
                dtos.Add(dto);
            }
            return dtos;
        }



    }
}
