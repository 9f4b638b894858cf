// The gift rewards' namespace; GiftItemModule imports it, and no type of it is left.
namespace Rules.Bonus
{
}
