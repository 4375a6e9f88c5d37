/*
 * Drives the area-employee endpoints of AccessControlHost over HTTP and checks both the replies
 * and the rows they leave behind. It covers granting and revoking an employee, the lists of
 * granted and not yet granted employees with their filters and paging, the one permission that
 * guards all four endpoints, and the face-device records written for employees. xUnit's
 * IClassFixture gives this class one host for all its tests, so rows from one test stay visible to
 * the others. Each test therefore makes its own area and scopes its assertions to that area or to
 * its own employees. Departments, types, employees and face clients are inserted straight through
 * the host, not through endpoints.
 */
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Xunit;
using Zalvotia.Ics.AccessControl.AccessControlAreas;
using Zalvotia.Ics.AccessControl.AccessControlAreas.Dtos;
using Zalvotia.Ics.AccessControl.AccessControlClients.Dtos;
using Zalvotia.Ics.Face.Clients;
using Zalvotia.Ics.Face.Xzteco.Custs;
using Zalvotia.Ics.Face.Xzteco.Devs;
using Zalvotia.Ics.Face.Xzteco.Enums;
using Zalvotia.Ics.OrganizationUnit.Departments;
using Zalvotia.Ics.OrganizationUnit.Employees;
using Zalvotia.Ics.OrganizationUnit.Employees.Dtos;

namespace Zalvotia.Ics.AccessControl.Tests;

public class AccessControlAreaEmployeeTests(AccessControlHost host) : IClassFixture<AccessControlHost>
{
    [Fact]
    public async Task GrantAndRevokeSyncTheFaceDevicesOfTheArea()
    {
        // Both devices below share one face client; only their codes, LAB1 and LAB2, show up later
        // as the DevSn of the records written for the employee.
        var area = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Lab" });
        var face = await host.InsertAsync(new FaceClient { Name = "Face" });
        await host.PostAsync<AccessControlFaceClientDto>("access-control-face-client", new { code = "LAB1", areaId = area.Id, faceId = face.Id });
        await host.PostAsync<AccessControlFaceClientDto>("access-control-face-client", new { code = "LAB2", areaId = area.Id, faceId = face.Id });
        var department = await host.InsertAsync(new Department { Name = "R&D" });
        var type = await host.InsertAsync(new EmployeeType { Name = "Staff" });
        var li = await host.InsertAsync(new Employee { Code = "RY1", Name = "Li", DepartmentId = department.Id, TypeId = type.Id });
        // Wang is in the same department but has no type and is never granted, so he is the one
        // employee the not-selected list of that department should return.
        await host.InsertAsync(new Employee { Code = "RY2", Name = "Wang", DepartmentId = department.Id });

        var grant = new { areaId = area.Id, employeeId = li.Id };
        // Posting the same grant twice checks that a repeated grant does not add a second row for
        // the area, as the Single assertion below requires.
        await host.PostAsync<AccessControlAreaEmployeeDto>("access-control-area-employee", grant);
        await host.PostAsync<AccessControlAreaEmployeeDto>("access-control-area-employee", grant);

        Assert.Single(await host.ListAsync<AccessControlAreaEmployee>(), x => x.AreaId == area.Id);
        // The granted list fills DepartmentName and TypeName from the department and type rows,
        // not only from the employee's own fields.
        var granted = Assert.Single((await host.GetAsync<PagedResultDto<EmployeeDto>>($"access-control-area-employee/employee-list?areaId={area.Id}")).Items);
        Assert.Equal(("Li", "R&D", "Staff"), (granted.Name, granted.DepartmentName, granted.TypeName));
        // Li drops out of the not-selected list once granted, which leaves Wang as the one
        // employee of the department.
        var others = await host.GetAsync<PagedResultDto<EmployeeDto>>($"access-control-area-employee/not-select-employee-list?areaId={area.Id}&departmentId={department.Id}");
        Assert.Equal("Wang", Assert.Single(others.Items).Name);
        // Each face device of the area gets a Create record for the granted employee, found by the
        // employee id as text in AsyncId.
        Assert.Equal(["LAB1", "LAB2"], await DevSns(XztecoDevCustEnum.Create));

        // Revoking takes the area and the employee from the query string, not from a body or a
        // route id.
        await host.SendAsync<string>(HttpMethod.Delete, $"access-control-area-employee?areaId={area.Id}&employeeId={li.Id}");

        Assert.Empty((await host.GetAsync<PagedResultDto<EmployeeDto>>($"access-control-area-employee/employee-list?areaId={area.Id}")).Items);
        // Revoking writes Delete records for the same two devices.
        Assert.Equal(["LAB1", "LAB2"], await DevSns(XztecoDevCustEnum.Delete));

        // Distinct and Order make the comparison ignore how many records one device gets for a
        // status, for example from the duplicate grant above, and the order they were stored in.
        async Task<IEnumerable<string>> DevSns(XztecoDevCustEnum status) => (await host.ListAsync<XztecoDevCust>())
            .Where(x => x.AsyncId == li.Id.ToString() && x.Status == status).Select(x => x.DevSn).Distinct().Order();
    }

    [Fact]
    public async Task EmployeeListsFilterByDepartmentTypeAndQueryString()
    {
        var area = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Store" });
        // Departments and types carry no names here; the filters go by id.
        Guid first = (await host.InsertAsync(new Department())).Id, second = (await host.InsertAsync(new Department())).Id;
        Guid staff = (await host.InsertAsync(new EmployeeType())).Id, guest = (await host.InsertAsync(new EmployeeType())).Id;
        var zhang = await host.InsertAsync(new Employee { Name = "Zhang San", Phone = "1380", IdCard = "1101", CardNo = "K-01", DepartmentId = first, TypeId = staff });
        var qian = await host.InsertAsync(new Employee { Name = "Qian Si", Phone = "1390", DepartmentId = second, TypeId = staff });
        await host.InsertAsync(new Employee { Name = "Wang Wu", CardNo = "K-02", DepartmentId = first, TypeId = guest });

        // departmentId keeps Zhang San and Wang Wu, typeId keeps the two staff employees, and
        // queryString matches the name (Si), phone (1390), id card (1101) or card number (K-0
        // matches K-01 and K-02); no employee of the other tests contains these texts.
        Assert.Equal(["Wang Wu", "Zhang San"], await NotSelected($"departmentId={first}"));
        Assert.Equal(["Qian Si", "Zhang San"], await NotSelected($"typeId={staff}"));
        Assert.Equal(["Qian Si"], await NotSelected("queryString=Si"));
        Assert.Equal(["Qian Si"], await NotSelected("queryString=1390"));
        Assert.Equal(["Zhang San"], await NotSelected("queryString=1101"));
        Assert.Equal(["Wang Wu", "Zhang San"], await NotSelected("queryString=K-0"));

        await host.PostAsync<AccessControlAreaEmployeeDto>("access-control-area-employee", new { areaId = area.Id, employeeId = zhang.Id });
        await host.PostAsync<AccessControlAreaEmployeeDto>("access-control-area-employee", new { areaId = area.Id, employeeId = qian.Id });
        // typeId staff matches both granted employees, so TotalCount is 2 while maxResultCount=1
        // returns one item, and sorting by name puts Qian Si before Zhang San.
        var page = await host.GetAsync<PagedResultDto<EmployeeDto>>($"access-control-area-employee/employee-list?areaId={area.Id}&typeId={staff}&sorting=name&maxResultCount=1");
        Assert.Equal((2, "Qian Si"), (page.TotalCount, Assert.Single(page.Items).Name));
        // Granting Zhang San removes him from the department's not-selected list.
        Assert.Equal(["Wang Wu"], await NotSelected($"departmentId={first}"));

        // Each call scopes the not-selected list to this test's area and orders the names, so the
        // assertions don't depend on the server's order.
        async Task<IEnumerable<string>> NotSelected(string filter) => (await host.GetAsync<PagedResultDto<EmployeeDto>>(
            $"access-control-area-employee/not-select-employee-list?areaId={area.Id}&{filter}")).Items.Select(x => x.Name).Order();
    }

    [Fact]
    public async Task GrantRevokeAndEmployeeListsNeedTheirPermission()
    {
        var area = await host.PostAsync<AccessControlAreaDto>("access-control-area", new { name = "Vault" });
        var employee = await host.InsertAsync(new Employee { Name = "Sun" });
        // ClientWithout gives a client lacking just this permission, which alone must refuse the
        // grant, the revoke and both lists.
        var refused = host.ClientWithout("AccessControl.AccessControlAreaEmployee");

        // The refused grant must leave no row behind, as the next line checks.
        Assert.Equal(HttpStatusCode.Forbidden, (await host.SendAsync(HttpMethod.Post, "access-control-area-employee", new { areaId = area.Id, employeeId = employee.Id }, refused)).StatusCode);
        Assert.DoesNotContain(await host.ListAsync<AccessControlAreaEmployee>(), x => x.AreaId == area.Id);
        // A grant by the normal client gives the refused revoke a row to try, and the row must
        // survive it.
        await host.PostAsync<AccessControlAreaEmployeeDto>("access-control-area-employee", new { areaId = area.Id, employeeId = employee.Id });
        Assert.Equal(HttpStatusCode.Forbidden, (await host.SendAsync(HttpMethod.Delete, $"access-control-area-employee?areaId={area.Id}&employeeId={employee.Id}", client: refused)).StatusCode);
        Assert.Single(await host.ListAsync<AccessControlAreaEmployee>(), x => x.AreaId == area.Id);
        foreach (var list in new[] { "employee-list", "not-select-employee-list" })
            Assert.Equal(HttpStatusCode.Forbidden, (await host.SendAsync(HttpMethod.Get, $"access-control-area-employee/{list}?areaId={area.Id}", client: refused)).StatusCode);
    }

    [Fact]
    public async Task SavingAnEmployeeStoresItsFaceDeviceRecordAndDeletingItAnInactiveOne()
    {
        // Inserting the employee through the host, with no access-control endpoint called, is
        // enough to get a face-device record for it.
        var employee = await host.InsertAsync(new Employee { Code = "RY9", Name = "Zhao", CardNo = "0009", HeadImageUrl = "/faces/9.jpg" });

        var cust = Assert.Single(await host.ListAsync<XztecoCust>(), x => x.AsyncId == employee.Id.ToString());
        // The record copies code, name, card number and head image, with status 1.
        Assert.Equal(("RY9", "Zhao", "0009", "/faces/9.jpg", 1), (cust.CustCode, cust.CustName, cust.CardNo, cust.FaceImageUrl, cust.Status));

        // Deleting through the repository, not an endpoint, goes through the save path that hands
        // the delete event to the local handlers.
        using (var scope = host.Services.CreateScope())
            await scope.ServiceProvider.GetRequiredService<IRepository<Employee, Guid>>().DeleteAsync(employee);

        // The delete adds a second record with status 0 instead of changing the first, so the
        // employee ends with records of status 0 and 1.
        Assert.Equal([0, 1], (await host.ListAsync<XztecoCust>()).Where(x => x.AsyncId == employee.Id.ToString()).Select(x => x.Status).Order());
    }
}
