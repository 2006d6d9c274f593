using System;
using selmcrmi.Authentication;

namespace CommonUtils
{
    /// <summary>
    /// What a policy allows; a right is writable when both its read and write bits are set.
    /// </summary>
    public static class PolicyStatus
    {
        public const Rights Writable = Rights.Read | Rights.Write;
    }

    /// <summary>
    /// The rights of the logged-in user, asked per area of the console ("Options.Audit",
    /// "EventSources.Computers", ...). The console shares it as "loginUserRightsPolicy"; every area
    /// gets the rights the policy was created with.
    /// </summary>
    public class UserRightsPolicy
    {
        private Rights rights = Rights.None;

        public Guid UserId { get; private set; }

        public void CreateUserRightsPolicy(Rights userRights, Guid userId)
        {
            rights = userRights;
            UserId = userId;
        }

        public Rights GetRightPolicy(string key)
        {
            return rights;
        }
    }
}
