using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Dordevel.UI
{
	public static class ScreenController
	{
		private static readonly List<IScreen> history = new List<IScreen>();
		private static readonly HashSet<IScreen> inited = new HashSet<IScreen>();
		private static readonly Dictionary<IScreen, List<IScreen>> panels = new Dictionary<IScreen, List<IScreen>>();
		private static BackKeyListener listener;
		private static Action showAfterLoad;

		/// <summary>
		/// The top of the history, after the screens of unloaded scenes have left it.
		/// </summary>
		private static IScreen Current
		{
			get
			{
				history.RemoveAll(s => (s as Object) == null);
				return history.Count > 0 ? history[history.Count - 1] : null;
			}
		}

		/// <summary>
		/// Loads sceneName first when the current screen is not in it; the show goes on from sceneLoaded.
		/// </summary>
		public static void Show<T>(object[] args = null, string sceneName = null) where T : AbstractScreen
		{
			CheckListener();
			IScreen current = Current;
			if (sceneName != null && (current == null || current.GetSceneName() != sceneName))
			{
				showAfterLoad = () => ShowLoaded<T>(args);
				SceneManager.sceneLoaded += OnSceneLoaded;
				SceneManager.LoadScene(sceneName);
				return;
			}
			ShowLoaded<T>(args);
		}

		private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
			Action show = showAfterLoad;
			showAfterLoad = null;
			show();
		}

		private static void ShowLoaded<T>(object[] args) where T : AbstractScreen
		{
			IScreen screen = Object.FindObjectsOfType<T>(true)[0];
			if (inited.Add(screen)) screen.Init();

			IScreen current = Current;
			if (screen.IsPanel())
			{
				// Kept out of the history, and hidden with the screen it was shown beside.
				if (current != null)
				{
					if (!panels.ContainsKey(current)) panels[current] = new List<IScreen>();
					if (!panels[current].Contains(screen)) panels[current].Add(screen);
				}
				screen.Show(args);
				return;
			}
			if (current == screen)
			{
				screen.Show(args);
				return;
			}
			// Pushed before Show runs, so a Show that shows another screen sees this one as current.
			if (current == null || screen.IsPopup())
			{
				history.Add(screen);
				screen.Show(args);
				return;
			}
			if (current.IsPopup())
			{
				history.Remove(current);
				HideScreen(current, null);
				current = Current;
			}
			history.Add(screen);
			HideScreen(current, () => screen.Show(args));
		}

		public static void GoBack()
		{
			CheckListener();
			IScreen current = Current;
			if (history.Count < 2) return;

			history.RemoveAt(history.Count - 1);
			IScreen previous = history[history.Count - 1];
			// A popup's screen stayed visible beneath it, so it only becomes current again.
			HideScreen(current, current.IsPopup() ? null : (Action)previous.Return);
		}

		private static void HideScreen(IScreen screen, Action onHidden)
		{
			List<IScreen> shownPanels;
			if (panels.TryGetValue(screen, out shownPanels))
			{
				panels.Remove(screen);
				foreach (IScreen panel in shownPanels) panel.Hide(null);
			}
			screen.Hide(onHidden);
		}

		/// <summary>
		/// Creates the back key listener on first use, and again after the engine destroyed it on a
		/// reset, when the remembered screens and a pending show are gone as well.
		/// </summary>
		private static void CheckListener()
		{
			if (listener != null) return;
			listener = new GameObject("ScreenControllerBackKey").AddComponent<BackKeyListener>();
			Object.DontDestroyOnLoad(listener.gameObject);
			history.Clear();
			inited.Clear();
			panels.Clear();
			showAfterLoad = null;
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		private class BackKeyListener : MonoBehaviour
		{
			private void Update()
			{
				IScreen current = Current;
				if (current != null && Input.GetKeyDown(KeyCode.Escape)) current.OnBackPressed();
			}
		}
	}
}
