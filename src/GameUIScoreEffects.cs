using UnityEngine;

/// <summary>
/// The combo counter: its child label shows the count and its Animation, if any, plays on
/// each hit. Showing is the object's own active state.
/// </summary>
public class GameUIScoreEffects : MonoBehaviour
{
    /// <summary>
    /// pIndex counts from 0, so the label shows pIndex + 1.
    /// </summary>
    public void addScoreEffect(int pIndex)
    {
        UILabel tCountLabel = GetComponentInChildren<UILabel>(true);
        if (tCountLabel != null)
        {
            tCountLabel.text = (pIndex + 1).ToString();
        }

        Animation tAnim = GetComponent<Animation>();
        if (tAnim != null)
        {
            tAnim.Stop();
            tAnim.Play();
        }
    }

    public void hideEffect()
    {
        gameObject.SetActive(false);
    }

    public void showEffect()
    {
        gameObject.SetActive(true);
    }

    public bool IsEffectShowing()
    {
        return gameObject.activeSelf;
    }
}
