/*
 * Declares logon and logoff, a user lookup by login and password that returns a GetUserAttempt,
 * and a parameterless PerformDBUpdates.
 */
using TaxDeed.Domain.Entities;

namespace TaxDeed.Application.Custom
{
	public interface ILogonService
	{
		GetUserAttempt GetUserByLoginAndPassword(string login, string passWord);
		TaxDeedConnection Logon(TaxDeedConnection connection);
		void LogOff();
		void PerformDBUpdates();
        void Init(long loggedinUserId, string serviceEndPoint);
	}
}
