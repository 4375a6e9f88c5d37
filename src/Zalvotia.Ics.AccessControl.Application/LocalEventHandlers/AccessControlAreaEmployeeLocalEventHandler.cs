/*
 * Reacts to every change event for an employee's area membership and queues a device-person record
 * for each face-access device in that area. The handler loads the employee, reads the area's
 * devices from the face-client repository, and hands one create request per device to the Xzteco
 * device-customer service. The employee's identifier is sent as the AsyncId. The event's
 * soft-delete flag chooses whether each device record asks for a delete or a create.
 */
using Zalvotia.Ics.AccessControl.AccessControlAreas;
using Zalvotia.Ics.AccessControl.AccessControlClients;
using Zalvotia.Ics.Face.Xzteco.Devs;
using Zalvotia.Ics.Face.Xzteco.Devs.Dtos;
using Zalvotia.Ics.Face.Xzteco.Enums;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities.Events;
using Volo.Abp.EventBus;

namespace Zalvotia.Ics.AccessControl.LocalEventHandlers
{
    public class AccessControlAreaEmployeeLocalEventHandler : ILocalEventHandler<EntityChangedEventData<AccessControlAreaEmployee>>,
        ITransientDependency
    {
        private readonly ILogger<AccessControlAreaEmployeeLocalEventHandler> _logger;
        private readonly IXztecoDevCustAppService _xztecoDevCustAppService;
        private readonly IEmployeeRepository _employeeRepository;
        private readonly IAccessControlFaceClientRepository _accessControlFaceClientRepository;

        public AccessControlAreaEmployeeLocalEventHandler(ILogger<AccessControlAreaEmployeeLocalEventHandler> logger,
            IXztecoDevCustAppService xztecoDevCustAppService,
            IEmployeeRepository employeeRepository,
            IAccessControlFaceClientRepository accessControlFaceClientRepository)
        {
            _logger = logger;
            _xztecoDevCustAppService = xztecoDevCustAppService;
            _employeeRepository = employeeRepository;
            _accessControlFaceClientRepository = accessControlFaceClientRepository;
        }

        /// <summary>
        /// 用户更新时在设备中添加或删除人员
        /// </summary>
        public async Task HandleEventAsync(EntityChangedEventData<AccessControlAreaEmployee> eventData)
        {
            var entity = eventData.Entity;
            try
            {
                var employee = await _employeeRepository.GetAsync(entity.EmployeeId, true);
                // Employees with an empty or null Code are skipped, so no device record is written
                // for them.
                if (!string.IsNullOrEmpty(employee.Code))
                {
                    var clients = await _accessControlFaceClientRepository.GetListByAreaIdAsync(entity.AreaId);
                    // A null or empty device list for the area ends the handler without writing
                    // anything.
                    if (clients != null && clients.Count > 0)
                    {
                        foreach (var client in clients)
                        {
                            // Each device in the area gets its own record. IsDeleted true gives
                            // Delete, and any other change, including an update, gives Create.
                            await _xztecoDevCustAppService.CreateAsync(new CreateXztecoDevCustDto()
                            {
                                DevSn = client.Code,
                                CustId = default,
                                AsyncId = entity.EmployeeId.ToString(),
                                Status = entity.IsDeleted ? XztecoDevCustEnum.Delete : XztecoDevCustEnum.Create
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the employee lookup, is logged at information level and
                // swallowed, so the remaining devices in the loop are not processed and the event
                // publisher sees no error.
                _logger.LogInformation($"AccessControlAreaEmployeeLocalEventHandler异常：{entity.Id},{ex}");
            }
        }
    }
}
