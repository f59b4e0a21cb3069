using UnityEngine;

namespace Dordevel.UI
{
	public class SecondScreen: AbstractScreen
	{
		public override void Show(object[] args = null)
		{
			base.Show(args);
		}

		protected override void Hide()
		{
			base.Hide();
		}

		public override void Return()
		{
			// Show is called again after base.Return, so the Show logic runs twice on return.
			base.Return();

			Show();
		}
		
		// for typed manager
		public void GoToNext()
		{
			// changing screen with typed manager
			ScreenController.Show<ThirdScreen>(null, "ExampleScene2"); 
		}

		// changing screen in typed manager
		public void GoBack()
		{
			OnBackPressed();
		}
	}
}
