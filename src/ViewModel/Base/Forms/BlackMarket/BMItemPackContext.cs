/*
 * Groups three black market item slots. Set forwards each id, in order, to its own slot.
 */
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Forms.BlackMarket
{
	public class BMItemPackContext : RefreshableContext
	{
		public readonly BMItemContext First = new BMItemContext();
		public readonly BMItemContext Second = new BMItemContext();
		public readonly BMItemContext Third = new BMItemContext();
		
		public BMItemPackContext()
		{
		}
		
		public void Set(int firstItemId, int secondItemId, int thirdItemId)
		{
			this.First.Set(firstItemId);
			this.Second.Set(secondItemId);
			this.Third.Set(thirdItemId);
		}
	}
}
