/*
 * Main menu screen. Showing it also shows the SuperButton panel, Back quits the application, and
 * its buttons open SecondScreen or PopupExample.
 */
using UnityEngine;

namespace Dordevel.UI
{
	public class MainMenuScreen: AbstractScreen
	{
		public override void Show(object[] args = null)
		{
			base.Show(args);
			ScreenController.Show<SuperButton>();
		}

		protected override void Hide()
		{
			base.Hide();
		}

		public override void Return()
		{
			base.Return();

			Show();
		}

		public override void OnBackPressed()
		{
			// Replaces the default GoBack, so Back from the main menu exits instead.
			Application.Quit();
		}
		
		// for typed manager
		public void GoToNext()
		{
			// changing screen with typed manager
			ScreenController.Show<SecondScreen>(); 
		}
		
		public void ShowPopup()
		{
			ScreenController.Show<PopupExample>(); 
		}
	}
}
