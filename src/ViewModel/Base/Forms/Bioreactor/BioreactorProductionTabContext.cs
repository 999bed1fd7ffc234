/*
 * Tab view model that lists one BioreactorItemContext per timed conversion job type and rebuilds
 * that list whenever the conversion job changes. It also guards the way into the immediate
 * conversion form, which is refused while biochip storage is full.
 */
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Common.Localization;

namespace Assets.ViewModel.Base.Forms.Bioreactor
{
	public class BioreactorProductionTabContext : RefreshableContext
	{
	
		public readonly Collection<BioreactorItemContext> ProductionTypes = new Collection<BioreactorItemContext>();
		
		public BioreactorProductionTabContext()
		{
		}
		
		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.ResourcesConversion.ResourcesConversionJobChanged);
		}
		
		protected override void Refresh(UserReadContext user)
		{
			if (StaticData.Current.ResourcesConversionData == null)
				return;
			
			// Each refresh creates new item contexts and replaces the whole collection, so earlier
			// item contexts are not reused.
			List<BioreactorItemContext> list = new List<BioreactorItemContext>();
			foreach (ResourcesConversionJobType ctype in StaticData.Current.ResourcesConversionData.GetJobsWithTime())
			{

			var context = new BioreactorItemContext();
				
				context.Set(ctype);
				
				list.Add(context);
			}
			
			ProductionTypes.Set(list);
		}
		
		public void OnImmediateClick()
		{
		
			using (UserReadContext user = AppModel.ReadUserOrUseCurrent())
			{
				// When storage is full, a localized message box is shown instead of opening the
				// form.
				if (user.Resources.Raw.Biochips >= user.Resources.ResourcesLimit.Biochips)
				{
					AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-Bioplasm_convert_fullstorage"));
					return;
				}
			AppViewModel.Forms.Open(FormType.BioreactorImmediateForm);
			}
		}
	}
}
