/*
 * What an in-app product gives: its inventory, e.g. {"coins":500}.
 */
namespace MidaVel.GameTemplate.Logic
{
    public class Purchase
    {
        public Inventory inventory = new Inventory();
    }
}
