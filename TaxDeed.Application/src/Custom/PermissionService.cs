/*
 * Decides whether a user holds a named right by joining users, roles and rights read from three
 * repositories. Init must run first, since the overloads without a user id check the id stored
 * there. A right is found by name, then every role is scanned for one that lists the user among
 * its members and the right among its rights.
 */
using System.Collections.Generic;
using TaxDeed.Domain.Entities;
using TaxDeed.Domain.Repositories;

namespace TaxDeed.Application.Custom
{
    public class PermissionService : IPermissionService
    {
        private IUserRepository _userRepository;
        private IRightRepository _rightRepository;
        private IRoleRepository _roleRepository;
        private long _loggedinUserId;

        public PermissionService(   IUserRepository userRepository,
                                    IRightRepository rightRepository,
                                    IRoleRepository roleRepository)
        {
            _userRepository  = userRepository;
            _rightRepository = rightRepository; 
            _roleRepository  = roleRepository ;
        }

        public void Init(long loggedinUserId)
        {
            _loggedinUserId = loggedinUserId;
            _userRepository.Init(loggedinUserId);
            _rightRepository.Init(loggedinUserId);
            _roleRepository.Init(loggedinUserId);
        }

         

        public bool DoesHavePermission(TaxDeed.Domain.Entities.RightConstants permission)
        {
            // Uses the enum member's name as the right name.
            return DoesHavePermission(permission.ToString());
        }

        public bool DoesHavePermission(string permission)
        {
            return DoesHavePermission( permission , _loggedinUserId);
        }

        public bool DoesHavePermission(string permission , long Login)
        {
            User user = _userRepository.ById( (int)Login);
           
            List<Role> roles = _roleRepository.GetAll();

            long rightId = 0;
            // Right names are compared trimmed and case-insensitively, and the first match wins.
            // If none matches, rightId stays 0, so only a RoleRight with RightId 0 could grant
            // access.
            foreach (Right right in _rightRepository.GetAll())
            {
                if ((right.RightName??"").Trim().ToLower() == (permission ?? "").Trim().ToLower())
                {
                    rightId = right.Id;
                    break;
                }
            }

            // Returns true as soon as any role containing the user also grants the right. A user
            // in no role, or only in roles lacking the right, gets false.
            foreach (Role role in roles)
            {
                foreach (RoleUser roleUser in role.RoleUsers)
                {
                    if (roleUser.UserId == user.Id)
                    {
                        foreach (RoleRight roleRight in role.RoleRights)
                        {
                            if (roleRight.RightId == rightId) { return true; }
                        }
                    }
                }
            }

            return false;
        }
    }
}
