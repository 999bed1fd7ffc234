/*
 * Represents one avatar entry. Set fills its name and selection state, and OnClick reports the
 * entry's sprite name to whatever handler the owning popup attached.
 */
using System;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.SelectAvatar
{
	public class SelectAvatarItemContext : SimpleContext
	{
		public Action<string> OnItemClick;

		public readonly BoolProperty ItemSelected = new BoolProperty();

		public readonly StringProperty SpriteName = new StringProperty();

		public SelectAvatarItemContext Set(string avatarName, bool selected)
		{
			ItemSelected.Set(selected);
			SpriteName.Set(avatarName);
			return this;
		}


		public void OnClick()
		{
			// A click with no handler attached does nothing.
			if (OnItemClick != null)
				OnItemClick(SpriteName);
		}
	}
}
