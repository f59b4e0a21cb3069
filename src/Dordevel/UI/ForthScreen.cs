using UnityEngine;

namespace Dordevel.UI
{
	public class ForthScreen: AbstractScreen
	{
		public override void Show(object[] args = null)
		{
			base.Show(args);

			// The first argument is assumed to be a string. Any other type throws an
			// InvalidCastException.
			if(args != null) {
				// accessing object data
				Debug.Log("ForthScreen says: " + ((string)args[0]));
			} else {
				Debug.Log("ForthScreen says nothing!");
			}
		}

		public override void Return()
		{
			base.Return();

			// Show runs a second time after base.Return, so the show animation runs again.
			Show();
		}
		
		// for typed manager
		public void GoToNext()
		{
			// changing screen with typed manager
			ScreenController.Show<MainMenuScreen>(null, "ExampleScene");
		}

		// changing screen in typed manager
		public void GoBack()
		{
			OnBackPressed();
		}
	}
}
