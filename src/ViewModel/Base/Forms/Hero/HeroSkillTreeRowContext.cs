/*
 * A row of exactly three skill tree cells, all created empty in the constructor; Set hands a tree
 * element to the cell at the given column index.
 */
using System;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class HeroSkillTreeRowContext : SimpleContext
	{
		public readonly Collection<HeroSkillTreeElementContext> Collection = new Collection<HeroSkillTreeElementContext>();

		public HeroSkillTreeRowContext()
		{
			Collection.Set(new[] { new HeroSkillTreeElementContext()
				, new HeroSkillTreeElementContext()
				, new HeroSkillTreeElementContext()
				});
		}

		#region Logging

		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

		#endregion

		public void Set(int index, TreeElement treeElement)
		{
			// An out-of-range index is logged together with the element's X and Y before the cell
			// lookup below.
			if (index < 0 || index >= Collection.Count)
			{
				Log.Error(String.Format("Index out of range:{0},{1},{2}",index,treeElement.X,treeElement.Y));
			}
			Collection[index].Set(treeElement);
		}
	}
}
