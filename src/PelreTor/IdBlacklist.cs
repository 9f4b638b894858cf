using System.Linq;

namespace PelreTor
{
    /// <summary>
    /// Represents a blacklist of user ids.
    /// </summary>
    public class IdBlacklist : Blacklist
    {
        /// <summary>
        /// Ids are matched by exact string equality against the user's id, with no trimming or case
        /// folding.
        /// </summary>
        private string[] _ids;

        /// <summary>
        /// Creates a new blacklist.
        /// </summary>
        /// <param name="ids">The ids to blacklist.</param>
        public IdBlacklist(string[] ids)
        {
            this._ids = ids;
        }

        /// <summary>
        /// Returns whether or not the given user is blacklisted.
        /// </summary>
        /// <param name="user">The user to check.</param>
        /// <returns>True if blacklisted, false otherwise.</returns>
        public bool Contains(User user)
        {
            // A null id array makes this throw, and a null user throws before any lookup.
            return this._ids.Contains(user.Id);
        }
    }
}
