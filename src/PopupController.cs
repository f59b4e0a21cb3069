/*
 * One message popup with optional callbacks. The cancel button shows only when an OK callback is
 * given, and each Show replaces both callbacks. OK runs onOk, or onClose when there is no onOk.
 * Both buttons hide the popup before calling back.
 */
using System;
using Dordevel;
using UnityEngine;
using UnityEngine.UI;

public class PopupController : MonoBehaviour
{
    public Text Message;
    private Action _onClose;
    private Action _onOk;
    public GameObject CancelButton;

    private void Awake()
    {
        Hide();
    }

    public void Show(string message, Action onClose = null, Action onOk = null)
    {
        this.CancelButton.SetActive(onOk != null);
        this.gameObject.SetActive(true);
        this.Message.text = message;
        this._onClose = onClose;
        this._onOk = onOk;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void OnCloseClick()
    {
        Hide();
        if (_onClose != null) _onClose();
    }

    public void OnOkClick()
    {
        Hide();
        if (_onOk != null) _onOk();
        else if (_onClose != null) _onClose();
    }
}
