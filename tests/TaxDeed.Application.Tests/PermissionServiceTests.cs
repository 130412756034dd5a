/*
 * Checks that PermissionService grants a right only when the initialised user belongs to a role
 * that holds that right's Id.
 */
using System.Collections.Generic;
using TaxDeed.Application.Custom;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using Xunit;

namespace TaxDeed.Application.Tests
{
    public class PermissionServiceTests
    {
        [Theory]
        [InlineData("EditCase", 7L, true)]
        [InlineData("EditCase", 8L, false)]
        [InlineData("DeleteCase", 7L, false)]
        [InlineData("NoSuchRight", 7L, false)]
        public void A_user_has_a_right_only_through_a_role_that_grants_it(string right, long userId, bool expected)
        {
            // The single role contains user 7 and right 1, which is EditCase. DeleteCase, Id 2,
            // belongs to no role.
            var role = new Role();
            role.RoleUsers.Add(new RoleUser { UserId = 7 });
            role.RoleRights.Add(new RoleRight { RightId = 1 });
            // ById echoes back the requested Id as a new user.
            var service = new PermissionService(
                Fake<IUserRepository>.Of((n, a) => n == "ById" ? new User { Id = (long)a[0] } : null),
                Fake<IRightRepository>.Of((n, a) => n == "GetAll" ? new List<Right> { new Right { Id = 1, RightName = "EditCase" }, new Right { Id = 2, RightName = "DeleteCase" } } : null),
                Fake<IRoleRepository>.Of((n, a) => n == "GetAll" ? new List<Role> { role } : null));
            // Init selects the user, and DoesHavePermission then looks the right up by name. An
            // unknown name is expected to give false.
            service.Init(userId);

            Assert.Equal(expected, service.DoesHavePermission(right));
        }
    }
}
