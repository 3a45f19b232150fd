/*
 * Shop events: a new employee, a purchase result with an item window flag and the granted items,
 * an order check, and a jump to a frame inside the shop.
 */
using System.Collections.Generic;
using Peldatia.FirmWare;

namespace Peldatia.Game
{
    public class NewShopEmployeeEvent : Event
    {
        public uint id;
    }

    public class ShopPurchaseResultEvent : Event
    {
        public uint itemId;
        public LocalCode result;
        public bool showItemWindow;
        public List<(uint, int, string)> getItems;
    }

    public class ShopCheckOrderEvent : Event
    {
    }
    
    public class InShopJumpEvent : Event
    {
        public uint frameId;
    }
}
