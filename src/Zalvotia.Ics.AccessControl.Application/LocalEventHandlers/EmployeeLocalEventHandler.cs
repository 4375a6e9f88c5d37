/*
 * Reacts to Employee change events by mapping the employee to a CreateXztecoCustDto and sending it
 * through CreateAsync. Updates and deletions also go through this create call, and a deletion
 * differs only by its Status value.
 */
using System;
using System.Threading.Tasks;
using Zalvotia.Ics.Face.Xzteco.Custs;
using Zalvotia.Ics.Face.Xzteco.Custs.Dtos;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;

namespace Zalvotia.Ics.AccessControl.LocalEventHandlers
{
    /// <summary>
    /// EntityChangedEventData is ABP's base for created, updated and deleted event data, so one
    /// handler serves all three.
    /// </summary>
    public class EmployeeLocalEventHandler : ILocalEventHandler<EntityChangedEventData<Employee>>, ITransientDependency
    {
        private readonly ILogger<EmployeeLocalEventHandler> _logger;

        private readonly IXztecoCustAppService _xztecoCustAppService;

        public EmployeeLocalEventHandler(
            ILogger<EmployeeLocalEventHandler> logger,
            IXztecoCustAppService xztecoCustAppService)
        {
            _logger = logger;

            _xztecoCustAppService = xztecoCustAppService;
        }

        public async Task HandleEventAsync(EntityChangedEventData<Employee> eventData)
        {
            Employee entity = eventData.Entity;
            try
            {

                // Status is 0 for a deletion and 1 otherwise. Validity runs from when the event is
                // handled to 100 years after. AsyncId carries the employee Id as text.
                CreateXztecoCustDto xztecoCust = new CreateXztecoCustDto()
                {
                    Status = eventData is EntityDeletedEventData<Employee> ? 0 : 1,
                    CustCode = entity.Code,
                    CustName = entity.Name,
                    CustDeptName = "",
                    CustSex = 1,
                    CardNo = entity.CardNo,
                    CartType = 0,
                    CartStatus = 0,
                    FaceId = 0,
                    CustPlanId = 0,
                    BeginTime = DateTime.Now,
                    EndTime = DateTime.Now.AddYears(100),
                    Ver = 0,
                    AsyncId = entity.Id.ToString(),
                    FaceImageUrl = entity.HeadImageUrl
                };
                await _xztecoCustAppService.CreateAsync(xztecoCust);
            }
            catch (Exception exception)
            {
                // Failures are logged at information level and swallowed, so the event publisher
                // never sees the error and the change is not retried here.
                _logger.LogInformation(string.Format("EmployeeLocalEventHandler异常：{0},{1}", entity.Id, exception.Message));
            }
        }
    }
}
