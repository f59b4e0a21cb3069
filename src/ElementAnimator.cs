/*
 * Animates a UI element in and out by sliding it past a canvas or screen edge, scaling it from
 * zero or fading a CanvasGroup, at constant speed in unscaled time. On first use it records the
 * shown position, scale and alpha and computes off-screen positions for the show and hide sides.
 * An object with its own Canvas has its children moved under a new stretched child, and that child
 * is what moves. Show and Hide run coroutines whose end actions snap to the final state through
 * InstantShow or InstantHide, then fire the callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contract for element animators: one-time setup with the wait-for-hide flag, show, and hide with
/// a completion callback.
/// </summary>
public interface IElementAnimator
{
	void Init(bool show_next_after_anim);
	void Show();
	void Hide(Action on_hide_callback);
}

public class ElementAnimator : MonoBehaviour, IElementAnimator
{
	/// <summary>
	/// How the element appears or disappears: sliding past an edge, scaling from zero, fading a
	/// CanvasGroup, or None for an instant switch.
	/// </summary>
	public enum HideSideType
	{
		None,
		MoveTop,
		MoveBottom,
		MoveLeft,
		MoveRight,
		Scale,
		Alpha
	}

	public HideSideType ShowType = HideSideType.MoveTop;
	public float ShowTime = 0.5f;

	public HideSideType HideType = HideSideType.MoveTop;
	public float HideTime = 0.5f;

	/// <summary>
	/// Seconds over which the elastic overshoot after a show decays to nothing.
	/// </summary>
	public float ElasticTime = 0.5f;

	/// <summary>
	/// OnShow and OnHide fire when the animation ends, or right away for None; the OnStart pair
	/// fire before any animation begins.
	/// </summary>
	public Action OnShow;
	public Action OnHide;

	public Action OnStartShow;
	public Action OnStartHide;

	/// <summary>
	/// When set, a finished slide-out swaps the start and hide positions, so the next show enters
	/// from the side the element left by.
	/// </summary>
	public bool ShowFromHide = false;
	/// <summary>
	/// Adds a decaying overshoot to show animations only; hides never use it.
	/// </summary>
	public bool Elastic = false;

	/// <summary>
	/// _hideCoroutine also holds the parallel restore animation that Show starts when the two types
	/// differ.
	/// </summary>
	protected Coroutine _showCoroutine;
	protected Coroutine _hideCoroutine;

	/// <summary>
	/// World positions: where the shown element rests, where a slide-out ends, and where a slide-in
	/// begins.
	/// </summary>
	protected Vector3 _showPosition;
	protected Vector3 _hidePosition;
	protected Vector3 _startPosition;

	protected Vector3 _showSize;
	protected float _startAlpha;

	protected CanvasGroup _canvasGroup;

	protected bool _active = false;

	/// <summary>
	/// Guards DetectIfScreenOnCanvas, so the moving object is built and the positions are computed
	/// only once.
	/// </summary>
	protected bool _initialized = false;

	Transform _screenMovingTransform; //объект, который будет двигаться, а не панель экрана
	/// <summary>
	/// Copied from Init; when true, Hide's callback waits for the hide animation's end action.
	/// </summary>
	private bool _showNextAfterAnimation;

	/// <summary>
	/// Stores the flag and runs the one-time setup; Show, Hide and the instant methods also run
	/// that setup if it has not happened yet.
	/// </summary>
	public void Init(bool showNextAfterAnim)
	{
		_showNextAfterAnimation = showNextAfterAnim;
		DetectIfScreenOnCanvas();
	}

	public virtual void Show()
	{
		//если нет элемента
		if (this.gameObject == null)
			return;

		if (!_initialized)
		{
			DetectIfScreenOnCanvas();
		}

		// Activates the object before starting coroutines, since Unity cannot start a coroutine on
		// an inactive object.
		this.gameObject.SetActive(true);
		_active = true;

		// Stopping both coroutines lets a Show interrupt a running hide and continue from wherever
		// that hide left the element.
		if (_showCoroutine != null) StopCoroutine(_showCoroutine);
		if (_hideCoroutine != null) StopCoroutine(_hideCoroutine);


		if (OnStartShow != null) OnStartShow();

		//если анимации скрытия и показа разные
		//сразу ставим панель в нужное положение (смещение в сторону или уменьшение)
		if (ShowType != HideType)
		{
			// Two slide types share the position, so only a fade or scale paired with a different
			// type needs the hide property restored; it animates back over ShowTime alongside the
			// show.
			if (!(IsMoveType(ShowType) && IsMoveType(HideType)))
			{
				switch (HideType)
				{
					case HideSideType.Alpha:
						_hideCoroutine = StartCoroutine(AlphaCoroutine(_startAlpha, true));
						break;

					case HideSideType.Scale:
						_hideCoroutine = StartCoroutine(ScaleCoroutine(_showSize, true));
						break;

					case HideSideType.MoveTop:
					case HideSideType.MoveBottom:
					case HideSideType.MoveLeft:
					case HideSideType.MoveRight:
						_hideCoroutine = StartCoroutine(MoveCoroutine(_showPosition, true));
						break;
				}
			}
		}

		// The show animation starts from the current value, which InstantHide leaves at the hidden
		// one: alpha 0, scale zero or the start position.
		switch (ShowType)
		{
			case HideSideType.Alpha:
				_showCoroutine = StartCoroutine(AlphaCoroutine(_startAlpha, true, () =>
				{
					InstantShow();
					if (OnShow != null) OnShow();
				}));
				break;

			case HideSideType.Scale:
				_showCoroutine = StartCoroutine(ScaleCoroutine(_showSize, true, () =>
				{
					InstantShow();
					if (OnShow != null) OnShow();
				}));
				break;

			case HideSideType.MoveTop:
			case HideSideType.MoveBottom:
			case HideSideType.MoveLeft:
			case HideSideType.MoveRight:
				_showCoroutine = StartCoroutine(MoveCoroutine(_showPosition, true, () =>
				{
					InstantShow();
					if (OnShow != null) OnShow();
				}));
				break;

			default:
				InstantShow();
				if (OnShow != null) OnShow();
				break;
		}
	}

	public virtual void Hide()
	{
		Hide(null);
	}

	public virtual void Hide(Action onHideCallback)
	{
		if (this.gameObject == null)
		{
			if (onHideCallback != null) onHideCallback();
			return;
		}

		if (!_initialized)
		{
			DetectIfScreenOnCanvas();
		}

		_active = false;

		// When both types change the same property, the show animation is stopped; otherwise it
		// keeps running until the end action's InstantHide stops it.
		if ((ShowType == HideType) || (IsMoveType(ShowType) && IsMoveType(HideType)))
		{
			if (_showCoroutine != null) StopCoroutine(_showCoroutine);
		}


		if (_hideCoroutine != null) StopCoroutine(_hideCoroutine);

		if (OnStartHide != null) OnStartHide();

		switch (HideType)
		{
			case HideSideType.Alpha:
				_hideCoroutine = StartCoroutine(AlphaCoroutine(0f, false, () =>
				{
					InstantHide();
					if (OnHide != null) OnHide();
					// The callback fires here only when waiting was requested; otherwise the check
					// after the switch fires it. Either way it fires once, unless the coroutine is
					// stopped first, for example by a new Show.
					if (_showNextAfterAnimation && onHideCallback != null)
					{
						onHideCallback();
					}
				}));
				break;

			case HideSideType.Scale:
				_hideCoroutine = StartCoroutine(ScaleCoroutine(Vector3.zero, false, () =>
				{
					InstantHide();
					if (OnHide != null) OnHide();
					if (_showNextAfterAnimation && onHideCallback != null)
					{
						onHideCallback();
					}
				}));
				break;

			case HideSideType.MoveTop:
			case HideSideType.MoveBottom:
			case HideSideType.MoveLeft:
			case HideSideType.MoveRight:
				_hideCoroutine = StartCoroutine(MoveCoroutine(_hidePosition, false, () => {
					// Without ShowFromHide, the element returns to the start position before
					// InstantHide runs.
					if (!ShowFromHide)
					{
						_screenMovingTransform.position = _startPosition;
					}
					InstantHide();
					if (OnHide != null) OnHide();
					if (_showNextAfterAnimation && onHideCallback != null)
					{
						onHideCallback();
					}
				}));
				break;

			default:
				InstantHide();
				if (OnHide != null) OnHide();
				if (_showNextAfterAnimation && onHideCallback != null)
				{
					onHideCallback();
				}
				break;
		}

		if (!_showNextAfterAnimation && onHideCallback != null)
		{
			onHideCallback();
		}
	}

	/// <summary>
	/// With a Canvas on this object, its children move under a new RectTransform that stretches
	/// over the canvas and becomes the animated transform; otherwise the object itself is animated.
	/// </summary>
	void DetectIfScreenOnCanvas()
	{
		if (_initialized) return;
		
		// As a result, Init leaves the object active unless a later InstantHide turns it off.
		this.gameObject.SetActive(true);
		Canvas canvas = GetComponent<Canvas>();
		if (canvas != null)
		{
			//создаем базовый объект для анимации и рассаживаем в него детей этого объекта
			//(на Canvas нельзя изменять позицию, только anchoredPosition)
			List<Transform> childs = new List<Transform>(); 

			// Children are collected first, because reparenting them while enumerating the
			// transform would change the sequence being walked.
			foreach (Transform child in transform)
			{
				childs.Add(child);
			}

			GameObject moving = new GameObject("MovingObject");
			RectTransform rt = moving.AddComponent<RectTransform>();
			rt.SetParent(this.transform);

			rt.anchorMax = Vector2.one;
			rt.anchorMin = Vector2.zero;
			rt.offsetMin = Vector2.zero;
			rt.offsetMax = Vector2.zero;
			rt.sizeDelta = Vector2.zero;
			rt.pivot = Vector2.one / 2f;
			rt.anchoredPosition = Vector2.zero;
			rt.localScale = Vector3.one;

			for (int i = 0; i < childs.Count; i++)
			{
				// Passing false keeps each child's local layout; the new parent covers the same
				// area, so nothing shifts on screen.
				childs[i].SetParent(rt, false);
			}
			
			// Forces the layout to run so _screenMovingTransform.position holds the final shown
			// position before InitAnimations reads it.
			Canvas.ForceUpdateCanvases();

			_screenMovingTransform = rt;
		}
		else
		{
			_screenMovingTransform = this.transform;
		}

		InitAnimations();

		_initialized = true;
	}
		
	void InitAnimations()
	{
		// The current position and scale count as the shown state, so the element must sit where
		// it should appear when this first runs.
		_showPosition = _screenMovingTransform.position;
		_hidePosition = _showPosition;
		_startPosition = _showPosition;
		_showSize = _screenMovingTransform.localScale;

		// The nearest CanvasScaler among the parents supplies the canvas size and scale for the
		// off-screen offsets; without one, the camera's pixel size is used.
		CanvasScaler s = _screenMovingTransform.GetComponentInParent<CanvasScaler>();
		RectTransform canvasRectTransform = null;

		if (s != null)
		{
			canvasRectTransform = s.GetComponent<RectTransform>();
		}

		RectTransform myTransform = this.GetComponent<RectTransform>();

		_hidePosition = PositionByHideSide(canvasRectTransform, myTransform, _hidePosition, HideType);
		_startPosition = PositionByHideSide(canvasRectTransform, myTransform, _startPosition, ShowType);
	}


	/// <summary>
	/// Changes only the coordinate for the given side and keeps the rest of the shown position.
	/// Alpha instead records the CanvasGroup alpha, adding a CanvasGroup if there is none.
	/// </summary>
	private Vector3 PositionByHideSide(RectTransform canvasRectTransform, RectTransform myTransform, Vector3 showPosition, HideSideType type)
	{
		Vector3 position = showPosition;


		switch (type)
		{
			case HideSideType.MoveTop:

				// With a canvas, the result puts the rect's bottom edge exactly on the canvas's
				// top edge.
				if (canvasRectTransform == null)
				{
					position.y = Camera.main.pixelHeight * 1.2f + myTransform.sizeDelta.y;
				}
				else
				{
					// Example: canvas height 1080 plus rect 1080 times pivot 0.5, times scale 1,
					// gives y = 1620.
					position.y = (canvasRectTransform.sizeDelta.y + myTransform.rect.height * myTransform.pivot.y) 
						* canvasRectTransform.localScale.y;
				}
				break;

			case HideSideType.MoveBottom:
				if (canvasRectTransform == null)
				{
					position.y = -Camera.main.pixelHeight * 1.2f - myTransform.sizeDelta.y;
				}
				else
				{
					// Example: height 1080, pivot 0.5 and scale 1 give y -540, which puts the
					// rect's top edge at y 0.
					position.y = -(myTransform.rect.height) * canvasRectTransform.localScale.y *  (1f - myTransform.pivot.y);
				}

				break;

			case HideSideType.MoveLeft:
				if (canvasRectTransform == null)
				{
					position.x = -Camera.main.pixelWidth * 1.2f - myTransform.sizeDelta.x;
				}
				else
				{
					// The same idea sideways: the rect's right edge lands on x 0.
					position.x = -myTransform.rect.width * canvasRectTransform.localScale.x * (1f - myTransform.pivot.x);
				}
				break;

			case HideSideType.MoveRight:
				if (canvasRectTransform == null)
				{
					position.x = Camera.main.pixelWidth * 1.2f + myTransform.sizeDelta.x;
				}
				else
				{
					// The rect's left edge lands at the scaled canvas width.
					position.x = (canvasRectTransform.sizeDelta.x + myTransform.rect.width * myTransform.pivot.x) 
						* canvasRectTransform.localScale.x;
				}

				break;

			case HideSideType.Alpha:
				_canvasGroup = GetComponent<CanvasGroup>();
				if (_canvasGroup == null)
				{
					_canvasGroup = gameObject.AddComponent<CanvasGroup>();
				}
				_startAlpha = _canvasGroup.alpha;
				break;
		}

		return position;
	}

	private bool IsMoveType(HideSideType type)
	{
		switch (type)
		{
			case HideSideType.MoveTop:
			case HideSideType.MoveBottom:
			case HideSideType.MoveLeft:
			case HideSideType.MoveRight:
				return true;
		}
		return false;
	}

	/// <summary>
	/// Snaps to the fully shown state and stops both coroutines; Show's end actions call it to land
	/// exactly on the final values. It does not activate the object.
	/// </summary>
	public void InstantShow()
	{
		//если нет элемента
		if (this.gameObject == null)
			return;

		if (!_initialized)
		{
			DetectIfScreenOnCanvas();
		}

		_active = true;

		if (_showCoroutine != null) StopCoroutine(_showCoroutine);
		if (_hideCoroutine != null) StopCoroutine(_hideCoroutine);

		switch (ShowType)
		{
			case HideSideType.Alpha:
				_canvasGroup.alpha = _startAlpha;
				break;

			case HideSideType.Scale:
				_screenMovingTransform.localScale = _showSize;
				break;

			default:
				_screenMovingTransform.position = _showPosition;
				break;
		}
		
		if (ShowType != HideType)
		{
			if (!(IsMoveType(ShowType) && IsMoveType(HideType)))
			{
				switch (HideType)
				{
					case HideSideType.Alpha:
						_canvasGroup.alpha = _startAlpha;
						break;

					case HideSideType.Scale:
						_screenMovingTransform.localScale = _showSize;
						break;

					default:
						_screenMovingTransform.position = _showPosition;
						break;
				}
			}
		}
	}

	/// <summary>
	/// Example: ShowType Scale with HideType Alpha ends with scale zero and alpha back at its start
	/// value, ready for a scale-in.
	/// </summary>
	public void InstantHide()
	{
		//если нет элемента
		if (this.gameObject == null)
			return;

		if (!_initialized)
		{
			DetectIfScreenOnCanvas();
		}

		_active = false;

		if (_showCoroutine != null) StopCoroutine(_showCoroutine);
		if (_hideCoroutine != null) StopCoroutine(_hideCoroutine);

		switch (ShowType)
		{
			case HideSideType.Alpha:
				_canvasGroup.alpha = 0;
				break;

			case HideSideType.Scale:
				_screenMovingTransform.localScale = Vector3.zero;
				break;

			default:
				_screenMovingTransform.position = _startPosition;
				break;
		}
		
		if (ShowType != HideType)
		{
			if (!(IsMoveType(ShowType) && IsMoveType(HideType)))
			{
				switch (HideType)
				{
					case HideSideType.Alpha:
						_canvasGroup.alpha = _startAlpha;
						break;

					case HideSideType.Scale:
						_screenMovingTransform.localScale = _showSize;
						break;

					default:
						_screenMovingTransform.position = _showPosition;
						break;
				}
			}
		}

		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// The next show starts from the hide position. Positions set before setup has run are
	/// overwritten by InitAnimations on the first Init, Show or Hide.
	/// </summary>
	public void SetShowHidePosition(Vector3 showPosition, Vector3 hidePosition)
	{
		_showPosition = showPosition;
		_hidePosition = hidePosition;
		_startPosition = hidePosition;
	}
	public void SetShowHidePosition(Vector3 showPosition, Vector3 startPosition, Vector3 hidePosition)
	{
		_showPosition = showPosition;
		_hidePosition = hidePosition;
		_startPosition = startPosition;
	}

	/// <summary>
	/// Example: 1000 units at ShowTime 0.5 gives 2000 units per second, about 33 units a frame at
	/// 60 fps, so about 30 frames and then a snap. A target already reached yields no frame, so
	/// without elastic onEnd runs inside StartCoroutine.
	/// </summary>
	IEnumerator MoveCoroutine(Vector3 position, bool show, Action onEnd = null)
	{
		// The animation lasts about ShowTime, or HideTime when hiding, at constant speed, and the
		// last frame snaps to the exact target.
		float distance = (position - _screenMovingTransform.position).magnitude;
		// When that time is 0 the speed is not finite.
		Vector3 speed = (position - _screenMovingTransform.position) / (show ? ShowTime : HideTime);

		while (distance > 0f)
		{
			// Unscaled time keeps the animation running while Time.timeScale is 0.
			Vector3 delta = speed * Time.unscaledDeltaTime;
			distance -= delta.magnitude;
			if (distance > 0f)
			{
				_screenMovingTransform.position += delta;
			}
			else
			{
				_screenMovingTransform.position = position;
			}
			yield return null;
		}

		if (Elastic && show)
		{
			float time = 0f;
			// The overshoot starts at speed over 2π, about 318 units for a speed of 2000, and
			// shrinks linearly to zero over ElasticTime on a one-second sine.
			Vector3 amplitude = speed / 2.0f / Mathf.PI;
			// The loop stops at 1 unit or less; Show's end action then snaps to the shown
			// position.
			while (amplitude.magnitude > 1.0f)
			{
				time += Time.unscaledDeltaTime;
				if (time < ElasticTime)
				{
					amplitude = speed / 2.0f / Mathf.PI * (1f - time / ElasticTime);
				}
				else
				{
					amplitude = Vector3.zero;
				}
				_screenMovingTransform.position = position + amplitude * Mathf.Sin(time * 2f * Mathf.PI);
				yield return null;
			}
		}

		// Example with ShowFromHide: show from the top, hide to the bottom, then the next show
		// comes from the bottom and the next hide goes to the top.
		if (!show)
		{
			if (ShowFromHide)
			{
				Vector3 tmp = _startPosition;
				_startPosition = _hidePosition;
				_hidePosition = tmp;
			}
		}

		if (onEnd != null) onEnd();
	}

	/// <summary>
	/// The same constant-speed scheme as MoveCoroutine, applied to the CanvasGroup alpha.
	/// </summary>
	IEnumerator AlphaCoroutine(float alpha, bool show, Action onEnd = null)
	{
		float distance = Mathf.Abs(alpha - _canvasGroup.alpha);
		float speed = (alpha - _canvasGroup.alpha) / (show ? ShowTime : HideTime);

		while (distance > 0f)
		{
			float delta = speed * Time.unscaledDeltaTime;
			distance -= Mathf.Abs(delta);
			if (distance > 0f)
			{
				_canvasGroup.alpha += delta;
			}
			else
			{
				_canvasGroup.alpha = alpha;
			}
			yield return null;
		}

		if (Elastic && show)
		{
			float time = 0f;
			float amplitude = speed / 2.0f / Mathf.PI;
			// The amplitude keeps the sign of speed, so the overshoot runs only when alpha is
			// rising.
			while (amplitude > 0.001f)
			{
				time += Time.unscaledDeltaTime;
				if (time < ElasticTime)
				{
					amplitude = speed / 2.0f / Mathf.PI * (1f - time / ElasticTime);
				}
				else
				{
					amplitude = 0;
				}
				_canvasGroup.alpha = alpha + amplitude * Mathf.Sin(time * 2f * Mathf.PI);
				yield return null;
			}

			// Ends exactly on the target alpha, whatever the last oscillation left.
			_canvasGroup.alpha = alpha;
		}
		if (onEnd != null) onEnd();
	}

	/// <summary>
	/// The same scheme for local scale: a hide scales to zero and a show scales back to the
	/// recorded size.
	/// </summary>
	IEnumerator ScaleCoroutine(Vector3 scale, bool show, Action onEnd = null)
	{
		float distance = (scale - _screenMovingTransform.localScale).magnitude;
		Vector3 speed = (scale - _screenMovingTransform.localScale) / (show ? ShowTime : HideTime);

		while (distance > 0f)
		{
			Vector3 delta = speed * Time.unscaledDeltaTime;
			distance -= delta.magnitude;
			if (distance > 0f)
			{
				_screenMovingTransform.localScale += delta;
			}
			else
			{
				_screenMovingTransform.localScale = scale;
			}
			yield return null;
		}

		if (Elastic && show)
		{
			float time = 0f;
			Vector3 amplitude = speed / 2.0f / Mathf.PI;
			while (amplitude.magnitude > 0.01f)
			{
				time += Time.unscaledDeltaTime;
				if (time < ElasticTime)
				{
					amplitude = speed / 2.0f / Mathf.PI * (1f - time / ElasticTime);
				}
				else
				{
					amplitude = Vector3.zero;
				}
				_screenMovingTransform.localScale = scale + amplitude * Mathf.Sin(time * 2f * Mathf.PI);
				yield return null;
			}
		}

		if (onEnd != null) onEnd();
	}
}
