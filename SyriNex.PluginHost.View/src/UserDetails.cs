using System;

namespace SyriNex.PluginHost.View
{
    /// <summary>
    /// Logged user details, that will be passed to a plugin by Application Host as a part of context information.
    /// </summary>
    [Serializable]
    public struct UserDetails
    {
        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the first name of the user.
        /// </summary>
        /// <value>The first name.</value>
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name of the user.
        /// </summary>
        /// <value>The last name.</value>
        public string LastName { get; set; }
    }
}
