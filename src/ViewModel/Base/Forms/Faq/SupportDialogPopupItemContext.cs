/*
 * Holds one support link and opens it in the system browser when clicked.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Faq
{
	public class SupportDialogPopupItemContext : SimpleContext, ISettableContext<string>
	{
		public readonly StringProperty Link = new StringProperty();

		public void Set(string link)
		{
			Link.Set(link ?? string.Empty);
		}

		/// <summary>
		/// An empty link does nothing; Set already stores null as empty.
		/// </summary>
		public void OnClick()
		{
			if (!string.IsNullOrEmpty(Link.Value))
			{
				Application.OpenURL(Link.Value);
			}
		}
	}
}
