/*
 * Pairs an order id with its product id.
 */
namespace Peldatia.FirmWare
{
	public class OrderInfo
	{
		public string order_id;

		public string product_id;
	}
}
