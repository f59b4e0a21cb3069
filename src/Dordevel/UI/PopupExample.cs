/*
 * Popup whose Close goes back through ScreenController and whose GoNext opens SecondScreen; Show
 * and Hide defer to the base.
 */
using UnityEngine;

namespace Dordevel.UI
{
	public class PopupExample: AbstractPopup
	{
		public override void Show(object[] args = null)
		{
			base.Show(args);
		}

		protected override void Hide()
		{
			base.Hide();
		}

		//for typed manager
		public void Close()
		{
			ScreenController.GoBack();
		}

		//for typed manager
		public void GoNext()
		{
			ScreenController.Show<SecondScreen>(); 
		}
	}
}
