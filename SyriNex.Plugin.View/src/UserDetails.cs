/*
 * Serializable value type holding a user's login name and personal names.
 */
using System;

namespace SyriNex.Plugin.View
{
    [Serializable]
    public struct UserDetails
    {
        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }
    }
}
