/*
 * Localizes the widget on the same object by looking up key through Localization and pushing the
 * result into a label, an input's default text or a sprite name. Start and every later OnEnable
 * run OnLocalize, which takes the label's current text as the key when none is set and assigns the
 * value setter. For Hebrew and Arabic the setter swaps the label's font and rescales it, first
 * saving the original font, scale and size so another language restores them.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Localize"), RequireComponent(typeof(UIWidget)), ExecuteInEditMode]
public partial class UILocalize : MonoBehaviour
{
    /// <summary>
    /// Lookup key; when empty at localization time it is filled from the label's text and kept.
    /// </summary>
    public string key;

    /// <summary>
    /// Stays null until the first Hebrew or Arabic switch; once set, the fields below hold the
    /// label's pre-swap state.
    /// </summary>
    private Font oldFont;
    private int oldWidth;
    private int oldHeight;
    private UIWidget.Pivot oldPivot;

    public void Awake()
    {
        oldFont = null;
    }

    public string value
    {
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                UIWidget widget = GetComponent<UIWidget>();
                UILabel lbl = widget as UILabel;
                UISprite sprite = widget as UISprite;

                if (lbl != null)
                {
                    if (Localization.language == "Hebrew" || Localization.language == "Arabic")
                    {
                        if (lbl != null)
                        {
                            // Saving only once keeps later calls from capturing values that are
                            // already scaled.
                            if (oldFont == null)
                            {
                                oldFont = lbl.trueTypeFont;
                                oldScale = lbl.transform.localScale;
                                oldWidth = lbl.width;
                                oldHeight = lbl.height;
                                oldPivot = lbl.pivot;
                            }

                            // A label that originally used Arkham gets the bold replacement; any
                            // other font gets the regular one.
                            if (oldFont == FontCache.Instance.Arkham)
                            {
                                lbl.trueTypeFont = FontCache.Instance.ArielBold;
                            }
                            else
                            {
                                lbl.trueTypeFont = FontCache.Instance.Ariel;
                            }
                            if (Localization.language == "Arabic")
                            {
                                // Scale grows by 1.3 while the size shrinks by it, so the
                                // on-screen area stays about the same; width 130 becomes 100.
                                transform.localScale = oldScale * 1.3f;
                                lbl.width = (int)(oldWidth / 1.3f);
                                lbl.height = (int)(oldHeight / 1.3f);
                            }
                            else
                            {
                                // x is scaled twice, by 0.81 in total, and y and z by 0.9; width
                                // 81 becomes 100 after truncation, and height 100 becomes 90.
                                Vector3 s = oldScale;
                                s.x *= 0.9f;
                                s *= 0.9f;
                                transform.localScale = s;
                                lbl.width = (int)(oldWidth / (0.80999994f));
                                lbl.height = (int)(oldHeight * 0.9f);
                            }
                        }
                    }
                    else if (lbl != null && oldFont != null)
                    {
                        lbl.trueTypeFont = oldFont;
                        transform.localScale = oldScale;
                        lbl.width = oldWidth;
                        lbl.height = oldHeight;
                    }

                    // A label inside an input gets the text as default text, so typed text is not
                    // overwritten.
                    UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);

                    if (input != null && input.label == lbl)
                    {
                        input.defaultText = value;
                    }
                    else
                    {
                        lbl.text = value;
                    }
                }
                else if (sprite != null)
                {
                    UIButton button = NGUITools.FindInParents<UIButton>(sprite.gameObject);

                    // The button's normal sprite follows the new name only when the button tweens
                    // this sprite.
                    if (button != null && button.tweenTarget == sprite.gameObject)
                    {
                        button.normalSprite = value;
                    }
                    sprite.spriteName = value;
                    sprite.MakePixelPerfect();
                }
            }
        }
    }

    /// <summary>
    /// Set in Start so that OnEnable skips the first enable and startup localizes once.
    /// </summary>
    bool mStarted = false;

    // Re-localize when enabled again after the first start
    void OnEnable()
    {
        if (mStarted) OnLocalize();
    }

    void Start()
    {
        mStarted = true;
        OnLocalize();
    }

    // Localize the widget on demand
    void OnLocalize()
    {
        if (string.IsNullOrEmpty(key))
        {
            UILabel lbl = GetComponent<UILabel>();
            if (lbl != null) key = lbl.text;
        }

        if (!string.IsNullOrEmpty(key))
        {
            value = Localization.Get(key);
        }
    }
}
