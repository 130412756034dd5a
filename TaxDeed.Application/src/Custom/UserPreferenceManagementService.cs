/*
 * Stores and reads per-user key/value preferences through the user entity, and builds
 * per-workstation location preferences on top of them. Init supplies the user id that the shorter
 * overloads use by default. Every save loads the user, edits its preference collection, then saves
 * the user. A missing location can be filled from settings when only one location is configured.
 */
using System.Collections.Generic;
using System.Linq;
using System;


using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;
using TaxDeed.Domain.DTOs;
using TaxDeed.Infrastructure.CrossCutting.Utilities.OSVersion;


namespace TaxDeed.Application.Custom
{
    /// <summary>
    /// Keeps preferences for each user; location preferences are also keyed by workstation name.
    /// </summary>
    public class UserPreferenceManagementService : IUserPreferenceManagementService
    {
        IUserPreferenceRepository _userPreferenceRepository;
        private IUserRepository _userRepository;
        ISettingRepository _settingRepository;

        /// <summary>
        /// Set by Init; it is 0 until then, and every overload without a userId uses it.
        /// </summary>
        long _loggedinUserId;

        public UserPreferenceManagementService(IUserPreferenceRepository userPreferenceRepository,
            IUserRepository userRepository
            ,
            ISettingRepository settingRepository
            )
        {
            this._userPreferenceRepository = userPreferenceRepository;
            this._userRepository = userRepository;
            this._settingRepository = settingRepository;
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _userPreferenceRepository.Init(loggedinUserId);
            _userRepository.Init(loggedinUserId);
            _settingRepository.Init(loggedinUserId);
        }

        public void SavePreference(string key, string value)
        {
            SavePreference(key, value, this._loggedinUserId);
        }

        public void SavePreference(string key, string value, long userId)
        {
            // Saving without a category writes an empty string, which also clears the category of
            // an existing key.
            SavePreference(key, value, "", userId);
        }

        public void SavePreference(string key, string value, string category)
        {
            SavePreference(key, value, category, _loggedinUserId);
        }

        /// <summary>
        /// Throws when the user does not exist. Keys compare trimmed and case-insensitively; an
        /// existing key is overwritten, including its category, and only the first match changes.
        /// </summary>
        public void SavePreference(string key, string value,  string category, long userId)
        {
            // Preferences are written through the user repository, so the new or changed
            // preference is saved as part of the user graph.
            var user = this._userRepository.ById(userId);

            if (user == null)
            {
                throw new Exception("Invalid User");
            }

            //if exists, update
            bool found = false;
            foreach (var up in user.UserPreferences)
            {
                // Null keys compare as empty, and " Theme " matches "theme"; the stored key keeps
                // its original spelling.
                if ((key ?? "").Trim().ToLower() == (up.SettingKey ?? "").Trim().ToLower())
                {
                    up.SettingValue = value;
                    up.Category = category;
                    found = true;
                    break;
                }
            }

            //if not exists, add
            if (!found)
            {
                var pref = new UserPreference();
                pref.UserId =user.Id;
                // The key is stored as given, untrimmed; later saves still find it because the
                // comparison trims both sides.
                pref.SettingKey = key;
                pref.SettingValue = value;
                pref.Category = category;

                user.UserPreferences.Add(pref);
            }

            _userRepository.Modify(user);
            // Save is called on every call, so each preference change commits on its own.
            _userRepository.UnitofWork.Save();
        }




        public string GetPreference(string key)
        {
            return GetPreference(key, this._loggedinUserId);
        }

        public string GetPreference(string key, long userId)
        {


            var user = this._userRepository.ById(userId);

            if (user == null)
            {
                throw new Exception("Invalid User");
            }

            // Unlike SavePreference, this method does no trimming or lowercasing of the key before
            // the lookup.
            List<UserPreference> settsList = user.UserPreferences.ToList();

            var setts = new UserPreference.Retriever(settsList);

            return setts.GetPreference(key);
        }


        /// <summary>
        /// Reads this workstation's location, stored under the key "{ComputerName}|Location". When
        /// none is set and exactly one location is configured, that location is saved and returned.
        /// </summary>
        public string GetUserLocationPreference()
        {
            // For example, computer name "DESK1" gives the key "DESK1|Location", so each
            // workstation has its own value for the same user.
            string location = GetPreference(OSVersionInfo.ComputerName() + "|Location");


            if (location.IsEmpty())
            {
                //if only one location, default to it
                var settings = this._settingRepository.GetAll();
                Setting.Retriever settingRetriever = new Setting.Retriever(settings);
                var locationCount = settingRetriever.Locations().Count;

                // With zero or several configured locations the empty value is returned unchanged.
                if (locationCount == 1)
                {
                    location = settingRetriever.Locations()[0];
                    // The default is stored for the logged-in user, so later calls read it
                    // directly and skip the settings lookup.
                    SavePreference(OSVersionInfo.ComputerName() + "|Location", location);
                }

            }

            return location;
        }


        public void SaveUserLocationPreference(string value)
        {
            // Uses the same workstation key that GetUserLocationPreference reads.
            SavePreference(OSVersionInfo.ComputerName() + "|Location", value);
        }


    }
}
