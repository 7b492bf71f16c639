/*
 * Plays the game's one-shot sound effects through one AudioSource at a shared volume, exposes
 * itself to other scripts through the static instance, and sets the mute icon's sprite to match
 * the volume.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioPlayer : MonoBehaviour
{
    AudioSource audioSource;
    public float volume;

    public AudioClip dealSound;
    public AudioClip flipSound;
    public AudioClip swapSound;
    public AudioClip bellSound;

    public Sprite muteSprite;
    public Sprite unmuteSprite;

    GameObject muteIcon;

    private void OnEnable ()
    {
        muteIcon = GameObject.Find("MuteIcon");

        // Game.OnEnable reads instance and may set volume to zero, so this must run first or the
        // restored mute setting is overwritten by 0.25.
        volume = 0.25f;
        instance = this;
        audioSource = GetComponent<AudioSource>();
    }

    public static AudioPlayer instance;

    public void UpdateMuteSprite ()
    {
        if (volume > 0)
            muteIcon.GetComponent<Image>().sprite = unmuteSprite;
        else
            muteIcon.GetComponent<Image>().sprite = muteSprite;
    }

    public void DealSound ()
    {
        audioSource.PlayOneShot(dealSound, volume);
    }

    public void FlipSound ()
    {
        audioSource.PlayOneShot(flipSound, volume);
    }

    public void SwapSound ()
    {
        audioSource.PlayOneShot(swapSound, volume);
    }

    public void BellSound ()
    {
        audioSource.PlayOneShot(bellSound, volume * 3);
    }

}
