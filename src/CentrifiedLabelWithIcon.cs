/*
 * Lays out a Text label and an Image icon side by side inside this object's RectTransform: left,
 * centered or right, with the icon before or after the label. It also places an optional
 * background whose fill follows the content width. Awake starts a repeating poll of SetSizes,
 * which recomputes only when the label text or the container width has changed. DoSize forces a
 * pass from the context menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class CentrifiedLabelWithIcon : MonoBehaviour
{
    public enum AlignmentType
    {
        Left, 
        Center, 
        Right
    }
    
    public AlignmentType Alignment = AlignmentType.Center;
    public bool IconAtRight = true;
    public int Spacing = 5;
    public Text Label;
    public Image Icon;
    public RectTransform Bg;
    
    private string _resizedText;
    private float _rtLastWidth;
    
    private RectTransform _rt;
    private RectTransform _labelRt;
    private RectTransform _iconRt;

    void Awake()
    {
        // SetSizes is found by its name, so renaming it stops the polling; it first runs after
        // 0.01 s and then every 0.05 s.
        InvokeRepeating("SetSizes", .01f, .05f);
    }

    [ContextMenu("Set Sizes")]
    void DoSize()
    {
        _resizedText = null;
        SetSizes();
    }
    
    void SetSizes()
    {
        // On the first call _rt is still null, so the layout always runs once.
        if (_resizedText == Label.text && _rt != null)
        {
            if (Mathf.Approximately(_rtLastWidth, _rt.sizeDelta.x))
            {
                return;
            }
        }
        _resizedText = Label.text;

        _labelRt = InitRectTransform(_labelRt, Label);
        _iconRt = InitRectTransform(_iconRt, Icon);
        _rt = InitRectTransform(_rt, this);

        // Both children are anchored to the left edge, stretched vertically, with a left pivot, so
        // anchoredPosition.x is the distance from the container's left edge.
        _labelRt.anchorMin = _iconRt.anchorMin = new Vector2(0, 0);
        _labelRt.anchorMax = _iconRt.anchorMax = new Vector2(0, 1);
        _labelRt.pivot = _iconRt.pivot = new Vector2(0, .5f);

        var labelWidth = Label.preferredWidth;
        var iconWidth = _iconRt.gameObject.activeSelf ? _iconRt.sizeDelta.x : 0;
        _rtLastWidth = _rt.sizeDelta.x;
        
        var xPos = 0f;
        switch (Alignment)
        {
            case AlignmentType.Left:
                xPos = 0;
                break;
            case AlignmentType.Center:
                // Example: a container 200 wide, label 80, icon 20 and spacing 5 gives 100 - 105/2
                // = 47.5. With the icon at right, the icon then sits at 47.5 + 80 + 5 = 132.5.
                xPos = _rt.sizeDelta.x / 2 - (labelWidth + iconWidth + Spacing) / 2;
                break;
            case AlignmentType.Right:
                xPos = _rt.sizeDelta.x - (labelWidth + iconWidth + Spacing);
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }

        if (IconAtRight)
        {
            _labelRt.anchoredPosition = new Vector2(xPos, _labelRt.anchoredPosition.y);
            _iconRt.anchoredPosition = new Vector2(xPos + labelWidth + Spacing, _iconRt.anchoredPosition.y);
        }
        else
        {
            _labelRt.anchoredPosition = new Vector2(xPos + iconWidth + Spacing, _labelRt.anchoredPosition.y);
            _iconRt.anchoredPosition = new Vector2(xPos, _iconRt.anchoredPosition.y);
        }

        if (Bg != null)
        {
            Bg.anchoredPosition = new Vector2(xPos + iconWidth + Spacing * 3 + labelWidth, _labelRt.anchoredPosition.y);
            Bg.GetComponent<Image>().fillAmount = (labelWidth + Spacing*3 + iconWidth/2) / Bg.sizeDelta.x;
        }
    }

    RectTransform InitRectTransform(RectTransform rt, Component component)
    {
        return rt ?? (rt = component.GetComponent<RectTransform>());
    }

}
