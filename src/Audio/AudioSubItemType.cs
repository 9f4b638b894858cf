/*
 * Tells whether an audio subitem refers to a clip or an item.
 */
namespace Audio
{
	public enum AudioSubItemType
	{
		Clip = 0,
		Item = 1
	}
}
