// The game's short floating message: an icon sprite ("hp", "skull") and a text, shown for some seconds (Health and Skull pickups).
using System.Collections;
using UnityEngine;

public class ShowMessage : MonoBehaviour
{
    public UISprite Icon;
    public UILabel Text;
    static ShowMessage instance;

    public static ShowMessage Instance
    {
        get
        {
            if (!instance)
            {
                instance = new GameObject("ShowMessage").AddComponent<ShowMessage>();
            }
            return instance;
        }
    }

    public void Awake()
    {
        instance = this;
        if (!Icon)
        {
            Icon = NGUITools.AddChild(gameObject).AddComponent<UISprite>();
        }
        if (!Text)
        {
            Text = NGUITools.AddChild(gameObject).AddComponent<UILabel>();
        }
        Show(false);
    }

    public void Message(string icon, string text, float seconds)
    {
        Icon.spriteName = icon;
        Text.text = text;
        Show(true);
        StopAllCoroutines();
        StartCoroutine(HideAfter(seconds));
    }

    IEnumerator HideAfter(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Show(false);
    }

    void Show(bool on)
    {
        Icon.gameObject.SetActive(on);
        Text.gameObject.SetActive(on);
    }
}
