/*
 * Bot card-picking strategies (values 0 to 2) and shop item kinds stored as bytes, with CardSleeve
 * as 0 and TableBackground as 1.
 */
namespace Cangkulan.Controller
{
    public enum BotType
    {
        TakeRandomCard,
        TakeHighCard,
        TakeLowCard
    }

    public enum ItemType : byte
    {
        CardSleeve,
        TableBackground
    }
}
