/*
 * Publishes itself on Awake; updateHeart copies the stored heart total, 0 if unset, into
 * heartText.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopBarMap : MonoBehaviour
{
    public static TopBarMap instance
    {
        get; set;
    }

    public Text heartText;

    void Awake()
    {
        instance = this;
    }

    public void updateHeart()
    {
        heartText.text = PlayerPrefs.GetInt(GameConstan.HEART).ToString();
    }
}
