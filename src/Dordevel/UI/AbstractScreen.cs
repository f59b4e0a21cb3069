/*
 * Base for UI screens. Show, Hide, Return and the instant variants hand off to an ElementAnimator
 * on the same object when there is one; otherwise they just activate or deactivate the GameObject.
 * Init records the scene name, passes ShowNextAfterAnimation to the animator and, by default,
 * hides the screen at once. Subclasses override the virtual members and the protected Hide hook.
 */
using System;
using UnityEngine;

namespace Dordevel.UI
{
	public abstract class AbstractScreen : MonoBehaviour, IScreen
	{
		[Header("Ждать завершения анимации Hide перед показом нового окна")]
		public bool ShowNextAfterAnimation = false;
		
		[Header("При возврате на это окно по кнопке Back открывать его без анимации")]
		public bool InstantShowAtReturn = false;

		private string _sceneName;
		private ElementAnimator _animator;

		[Header("Сбрасывать окно в начальное состояние при init (например, alpha=0 при анимации Alpha)")]
		public bool HideScreenAtInit  = true;

		/// <summary>
		/// The animator is cached only once a lookup finds one, so with none attached every call
		/// repeats GetComponent.
		/// </summary>
		private ElementAnimator GetAnimator()
		{
			if (_animator != null) return _animator;
			_animator = this.GetComponent<ElementAnimator>();
			return _animator;
		}
		
		public virtual void Init() { 
			_sceneName = this.gameObject.scene.name;

			if (GetAnimator() != null )
			{ 
				// The flag decides whether a hide callback waits for the hide animation or runs as
				// soon as the animation starts.
				GetAnimator().Init(ShowNextAfterAnimation);
			}

			if (HideScreenAtInit)
			{
				InstantHide();
			}
		}
		
		// on screen is open
		public virtual void Show(object[] args = null)
		{
			if (transform == null) return;

			if (GetAnimator() != null)
			{
				GetAnimator().Show();
			}
			else
			{
				InstantShow();
			}
		}
		
		// screen showing when user tap back (usefull for showing without animation)
		public virtual void Return()
		{
			if (transform == null) return;

			if (InstantShowAtReturn)
			{
				InstantShow();
			}
			else
			{
				Show();
			}
		}

		protected virtual void Hide() {}
		
		// on screen start closing
		public void    Hide(Action onHideCallback)
		{
			// The protected hook runs first; when the transform check fails, the callback still
			// runs so the caller can carry on.
			Hide();
			if (transform == null)
			{
				if (onHideCallback != null) onHideCallback();
				return;
			}

			if (GetAnimator() != null)
			{
				GetAnimator().Hide(onHideCallback);
			}
			else
			{
				// Without an animator the screen simply deactivates, so the callback runs straight
				// after.
				InstantHide();
				if (onHideCallback != null) onHideCallback();
			}
		}
		
		public virtual void InstantShow()
		{
			if (transform == null) return;

			this.gameObject.SetActive(true); 
			if (GetAnimator() != null)
			{
				GetAnimator().InstantShow();
			}
		}

		public virtual void InstantHide()
		{
			if (transform == null) return;

			if (GetAnimator() != null)
			{
				GetAnimator().InstantHide();
			}
			else
			{
				this.gameObject.SetActive(false); 
			}
		}
		
		// to get current scene name in screen manager
		public string GetSceneName()
		{
			return _sceneName;
		}

		public virtual void OnBackPressed()
		{
			ScreenController.GoBack();
		}
		
		public virtual bool IsPopup() 
		{
			return false;
		}
		public virtual bool IsPanel() 
		{
			return false;
		}

	}
}
