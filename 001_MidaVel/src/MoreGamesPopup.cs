/*
 * The more-games popup that CrossPromoButton opens: a plain popup whose content is its popup data;
 * its close button runs the popup's "close" action.
 */
using MidaVel.PopupMediator;

public class MoreGamesPopup : Popup
{
}
