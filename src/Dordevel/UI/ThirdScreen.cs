using UnityEngine;

namespace Dordevel.UI
{
	public class ThirdScreen: AbstractScreen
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
			// The show is repeated after base.Return, whatever InstantShowAtReturn says.
			base.Return();

			Show();
		}
		
		// for typed manager
		public void GoToNext()
		{
			// changing screen with typed manager & arguments
			ScreenController.Show<ForthScreen>(new object[]{"This is argument!"});
		}

		// changing screen in typed manager
		public void GoBack()
		{
			OnBackPressed();
		}
	}
}
