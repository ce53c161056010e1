/*
 * Publishes itself as the static instance on Awake and plays the click or purchase clip once
 * through audioSource, which must be assigned first.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance
    {
        get; set;
    }

    public AudioSource audioSource;
    public AudioClip buttonClick;
    public AudioClip buyIAP;

    void Awake()
    {
        instance = this;
    }

    public void SoundButtonClick()
    {
        audioSource.PlayOneShot(buttonClick);
    }

    public void Sound_BuyIAP()
    {
        audioSource.PlayOneShot(buyIAP);
    }
}
