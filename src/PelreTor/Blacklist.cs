/*
 * Membership check that tells whether a user is on the blacklist.
 */
namespace PelreTor
{
	public interface Blacklist
	{
		bool Contains(User user);
	}
}
