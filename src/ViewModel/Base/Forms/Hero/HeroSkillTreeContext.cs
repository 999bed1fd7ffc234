/*
 * Builds the grid of rows for one hero skill tree from static data and keeps each cell's level and
 * stage current. Set chooses the tree type and marks the context dirty. Refresh lays out the rows
 * only while SkillTreeRows is empty, so the layout is built once, and on every call re-reads
 * levels for all filled cells. Refreshes are triggered by changes to the hero's skills and skill
 * points.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class HeroSkillTreeContext : RefreshableContext
	{
		public readonly Collection<HeroSkillTreeRowContext> SkillTreeRows = new Collection<HeroSkillTreeRowContext>();
		public BoolProperty IsScrollTop = new BoolProperty();
		public readonly IntProperty ScrollIndex = new IntProperty();
		public readonly StringProperty TechlologiesBonus = new StringProperty();
		public readonly StringProperty TechlologiesBonusInfo = new StringProperty();

		private Assets.Model.Base.Gameplay.Hero.Data.HeroSkillTreeTypeId _treeType = Assets.Model.Base.Gameplay.Hero.Data.HeroSkillTreeTypeId.Sector;

		public void Set(Assets.Model.Base.Gameplay.Hero.Data.HeroSkillTreeTypeId treeType)
		{
			_treeType = treeType;
			MarkAsDirty();
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable<SceneObject>(user.Hero.Skills.OnChanged);
			Subscriber.Enable(user.Hero.Skills.SkillPointsChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			if (StaticData.Current != null && StaticData.Current.HeroData != null && StaticData.Current.HeroData.HeroSkillTreeData != null &&
				SkillTreeRows.Count == 0)
			{
				// An element's X picks its row and its Y picks the cell within that row. Rows are
				// appended until index X exists, so elements with X values 0 and 2 give three
				// rows, and the middle row keeps three empty cells.
				var rows = new List<HeroSkillTreeRowContext>();
				var maxX = 0;
				foreach (var treeElement in StaticData.Current.HeroData.HeroSkillTreeData[_treeType])
				{
					var x = treeElement.X;
					var y = treeElement.Y;
					if (x > maxX)
						maxX = x;
					while (rows.Count <= maxX)
					{
						rows.Add(new HeroSkillTreeRowContext());
					}

					rows[x].Set(y, treeElement);
				}
				// Reversing puts the highest X first, so the row with X 0 ends up last in the
				// displayed list.
				rows.Reverse();
				SkillTreeRows.Set(rows);
			}

			RefreshAllSkills(user);
		}

		private void RefreshAllSkills(UserReadContext user)
		{
			foreach (var row in SkillTreeRows)
			{
				foreach (var element in row.Collection)
				{
					// Cells that never received an element report TypeId 0 and are skipped.
					if (element.TypeId != 0)
					{
						element.SetLevelParams(user);
					}
				}
			}
		}
	}
}
