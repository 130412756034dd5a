/*
 * Declares separate send and receive redaction steps, each returning a bool.
 */
using TaxDeed.Domain.Entities;

namespace TaxDeed.Application.Custom
{
	public interface IRedactionManagementService
	{
		void Init(long loggedinUserId, string serviceEndPoint);
		bool DoSendWork();
		bool DoReceiveWork();
	}
}
