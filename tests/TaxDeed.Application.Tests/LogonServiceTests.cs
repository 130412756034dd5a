/*
 * Tests logon and the password check against three fixed users. Ann is active with a plain
 * password, Kim is active with a hashed password, and Off is inactive. Refusals are expected to
 * leave no user and to give a specific reason.
 */
using System.Collections.Generic;
using TaxDeed.Application.CRUD;
using TaxDeed.Application.Custom;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Infrastructure.CrossCutting.Utilities.Password;
using Xunit;

namespace TaxDeed.Application.Tests
{
    public class LogonServiceTests
    {
        /// <summary>
        /// Kim's PasswordHash comes from PasswordHash.CreateHash, while the other users store plain
        /// text. This lets the tests cover both ways of checking a password.
        /// </summary>
        private static readonly List<User> Users = new List<User>
        {
            new User { Id = 1, UserName = "ann", FullName = "Ann Lee", PasswordHash = "pw", Active = true },
            new User { Id = 2, UserName = "kim", FullName = "Kim Roe", AgentId = 5, PasswordHash = PasswordHash.CreateHash("secret"), Active = true },
            new User { Id = 3, UserName = "off", PasswordHash = "pw", Active = false },
        };

        private static LogonService Service()
        {
            // Both fakes answer only GetAll, and the workstation list is empty.
            var users = Fake<IUserRepository>.Of((n, a) => n == "GetAll" ? Users : null);
            var workStations = Fake<IWorkStationService>.Of((n, a) => n == "GetAll" ? new List<WorkStation>() : null);
            return new LogonService(users, workStations, Fake<IDBChangesRepository>.Of(), Fake<IImageManagementService>.Of());
        }

        // A successful Logon stamps the workstation with the entry assembly's version, which a
        // test host does not have; the refusals below stop before that.
        [Theory]
        [InlineData("ann", "wrong")]
        [InlineData("off", "pw")]
        public void Logon_refuses_a_wrong_password_or_an_inactive_user(string login, string password)
        {
            // A refused logon is expected to report failure and leave UserID at 0.
            var connection = Service().Logon(new TaxDeedConnection { UserName = login, Password = password });

            Assert.False(connection.LoginAttempResult);
            Assert.Equal(0, connection.UserID);
        }

        [Theory]
        [InlineData(" Ann ", "pw", 1L)]
        [InlineData("kim", "secret", 2L)]
        public void Password_check_accepts_plain_and_hashed_passwords(string login, string password, long id)
        {
            // " Ann " finds user ann, so the user name is matched after trimming and without
            // regard to case. Kim's "secret" is checked against the hash.
            var attempt = Service().GetUserByLoginAndPassword(login, password);

            Assert.Equal(id, attempt.User.Id);
        }

        [Theory]
        [InlineData("", "pw", "UserName cannot be blank")]
        [InlineData("ann", " ", "Password cannot be blank")]
        [InlineData("bob", "pw", "Invalid UserName/Password")]
        [InlineData("ann", "PW", "Invalid UserName / Password")]
        [InlineData("kim", "pw", "Invalid UserName / Password")]
        [InlineData("off", "pw", "User Account is not Active")]
        public void Password_check_refuses_with_reason(string login, string password, string reason)
        {
            // A whitespace-only password counts as blank. "PW" fails for ann, so the password
            // comparison is case-sensitive. Kim's "pw" fails against the hash. The test expects
            // "Invalid UserName/Password" without spaces for an unknown user, and "Invalid
            // UserName / Password" with spaces for a wrong password.
            var attempt = Service().GetUserByLoginAndPassword(login, password);

            Assert.Null(attempt.User);
            Assert.Equal(reason, attempt.FailureReason);
        }
    }
}
