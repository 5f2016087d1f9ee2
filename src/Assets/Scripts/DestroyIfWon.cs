/*
 * On Awake, destroys its GameObject when the current stage, chapter and difficulty have at least
 * one star. Setting invert flips this, so the object is destroyed when no stars are earned.
 */
using UnityEngine;

public class DestroyIfWon : MonoBehaviour {
    public bool invert;
    public void Awake()
    {
        int stars = User.Current.GetStars(GameManager.Instance.StageNumber, GameManager.Instance.ChapterNumber, GameManager.Instance.difficulty);
        if (stars > 0)
        {
            if (!invert)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            if (invert)
            {
                Destroy(gameObject);
            }
        }
    }
}
