/*
 * Holds one tree row as a fixed collection of three element contexts, and Set passes a tree
 * element to the cell at a given position.
 */
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.ScientificCenter
{
	public class TechTreeRowContextTdr : SimpleContext
	{
		public readonly Collection<TechTreeElementContextTdr> Collection = new Collection<TechTreeElementContextTdr>();
		public TechTreeRowContextTdr()
		{
			// The cells are created once here, so valid indexes are 0 to 2.
			Collection.Set(new[] { new TechTreeElementContextTdr(), new TechTreeElementContextTdr(), new TechTreeElementContextTdr() });
		}

		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public void Set(int index, TreeElement treeElement)
		{
			if (index < 0 || index >= Collection.Count)
			{
				// The message includes the index and the element's X and Y coordinates.
				Log.Error("Index out of range:" + index + "," + treeElement.X + "," + treeElement.Y);
			}
			Collection[index].Set(treeElement);
		}
	}
}
