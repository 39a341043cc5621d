/*
 * The view object of the win popup that GameController opens when a level is won; the popup needs
 * nothing from the game.
 */
namespace MidaVel.PopupMediator
{
    public struct GameFinishedPopupVO
    {
    }
}
