/*
 * Holds one effect line of a craftable item, its text and grade, set once in the constructor for
 * display.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class CraftItemEffectElementContext: SimpleContext
	{
		public readonly IntProperty Grade = new IntProperty();
		public readonly StringProperty EffectText = new StringProperty();

		public CraftItemEffectElementContext(string text, int grade)
		{
			EffectText.Set(text);
			Grade.Set(grade);
		}
	}
}
