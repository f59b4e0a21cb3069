using System;

namespace Dordevel.UI
{
	/// <summary>
	/// What ScreenController calls on a screen.
	/// </summary>
	public interface IScreen
	{
		void Init();
		void Show(object[] args);
		void Return();
		void Hide(Action onHideCallback);
		string GetSceneName();
		void OnBackPressed();
		bool IsPopup();
		bool IsPanel();
	}
}
