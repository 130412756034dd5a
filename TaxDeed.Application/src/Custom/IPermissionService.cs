/*
 * Declares permission checks by name for a given login, or by name or RightConstants value without
 * one, plus Init with the logged-in user id.
 */
using TaxDeed.Domain.Entities;

namespace TaxDeed.Application.Custom
{
	public interface IPermissionService
	{
        bool DoesHavePermission(string permission, long Login);
        bool DoesHavePermission(string permission);
        bool DoesHavePermission(RightConstants permission);
		void Init(long loggedinUserId);
	}
}
