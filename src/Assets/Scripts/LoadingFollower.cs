/*
 * Keeps this object at the fill edge of a loading bar and shows the fill as a whole percentage,
 * updating only when the fill changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LoadingFollower : MonoBehaviour
{
    public UIFilledSprite Loading;
    public UILabel LoadingValue;

    public float lastLoadingValue;

    void Start()
    {
        lastLoadingValue = Loading.fillAmount;
    }

    public void Update()
    {
        if (Loading.fillAmount != lastLoadingValue)
        {
            lastLoadingValue = Loading.fillAmount;
            LoadingValue.text = ((int)(lastLoadingValue * 100)).ToString();

            // Offset from the bar's local position by the fill past its middle, e.g. fill 0.75 on
            // a bar 200 wide gives +50.
            Vector3 pos = Loading.transform.localPosition + new Vector3((lastLoadingValue - 0.5f) * Loading.width, 0, 0);
            transform.localPosition = pos;
        }
    }
}
