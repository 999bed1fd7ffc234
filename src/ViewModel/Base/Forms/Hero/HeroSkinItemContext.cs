/*
 * One selectable entry in a list of hero skins. The constructor copies the skin's name and small
 * image from static data, Refresh marks whether it is the hero's current skin, and a click reports
 * its id to the owner's callback. The owner calls Select and Unselect to move the highlight.
 */
using System;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class HeroSkinItemContext : RefreshableContext
	{
		public readonly StringProperty SkinUrl = new StringProperty();
		public readonly StringProperty SkinName = new StringProperty();
		public readonly BoolProperty IsCurrentSkin = new BoolProperty();
		public readonly BoolProperty IsSelectedSkin = new BoolProperty();
		private readonly Action<int> _selectedCallback;

		public int SkinId { get; private set; }

		public HeroSkinItemContext(int skinId, Action<int> callback)
		{
			SkinId = skinId;
			_selectedCallback = callback;
			// StaticData.Current must be loaded before construction; an unknown skin id leaves the
			// name and image empty.
			var heroSkin = StaticData.Current.HeroData.GetHeroSkinByTypeId(SkinId);
			if (heroSkin != null)
			{
				SkinName.Set(heroSkin.Name);
				SkinUrl.Set(heroSkin.UrlSmall);
			}
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Hero.HeroSkinChanged);
		}

		public void Select()
		{
			IsSelectedSkin.Set(true);
		}

		public void Unselect()
		{
			IsSelectedSkin.Set(false);
		}

		protected override void Refresh(UserReadContext user)
		{
			// While the hero has no skin selected, no item is marked current, not even the one
			// matching the default id.
			IsCurrentSkin.Set(user.Hero.HasSkinAlreadySelected() && user.Hero.GetHeroSkinIdOrDefault() == SkinId);
		}

		public void OnSelectSkinClick()
		{
			// Clicking an item that is already selected does nothing, and so does any click when
			// no callback was given.
			if (_selectedCallback != null && !IsSelectedSkin.Value)
			{
				_selectedCallback(SkinId);
			}
		}
	}
}
