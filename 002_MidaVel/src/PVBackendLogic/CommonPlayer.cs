/*
 * What every game's player has: the version of the last server change applied (v), the voucher
 * points (vp) and the inventory of countable items such as "coins".
 */
namespace PVBackendLogic
{
    public class CommonPlayer
    {
        public uint v;
        public int vp;
        public Inventory inventory = new Inventory();
    }
}
