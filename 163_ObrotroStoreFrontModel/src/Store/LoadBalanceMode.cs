/*
 * Failover is value 0, so an unset LoadBalanceMode means Failover.
 */
namespace Obrotro.StoreFront.Model.Store
{
	public enum LoadBalanceMode
	{
		Failover,
		LoadBalanced
	}
}
