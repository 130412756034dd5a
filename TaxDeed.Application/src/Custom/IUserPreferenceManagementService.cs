/*
 * Declares string preferences saved and read by key, with overloads adding a category or an
 * explicit userId. It also declares a separate get and save pair for the user location preference.
 */
namespace TaxDeed.Application.Custom
{
	public interface IUserPreferenceManagementService
	{
		void Init(long loggedinUserId);
		void SavePreference(string key, string value);
		void SavePreference(string key, string value, string category);
		string GetPreference(string key);
		void SavePreference(string key, string value, long userId);
		string GetPreference(string key, long userId);
		string GetUserLocationPreference();
        void SaveUserLocationPreference(string value);
	}
}
