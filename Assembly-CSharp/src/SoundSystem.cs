/*
 * Mutes or unmutes every AudioSource on this object according to the player's saved SoundOff flag,
 * and plays the button clip loaded from Resources when sound is on. It needs a UserManager and an
 * AudioSource on the same GameObject.
 */
using UnityEngine;

public class SoundSystem : MonoBehaviour
{

    public AudioClip ButtonSound;
    public AudioSource audioSource;

    void Start()
    {
        SetSound();
    }

    /// <summary>
    /// Reads P_info, which UserManager fills in Awake, so it is ready by Start. The method is
    /// public, so calling it again after SoundOff changes reapplies the muting.
    /// </summary>
    public void SetSound()
    {

        audioSource = gameObject.GetComponent<AudioSource>();
        ButtonSound = Resources.Load<AudioClip>("Sound/Button");
        
        audioSource.clip = ButtonSound;
        
        if (gameObject.GetComponent<UserManager>().P_info.SoundOff)
        {
            var Audios = gameObject.GetComponents<AudioSource>();
            
            foreach (var audio in Audios)
            {
                audio.mute = true;
            }
            
        }
        else
        {
            var Audios = gameObject.GetComponents<AudioSource>();
            
            foreach (var audio in Audios)
            {
                audio.mute = false;
            }
        }
    }

    /// <summary>
    /// Saves the profile before playing the click. With sound off, the method neither saves nor
    /// plays.
    /// </summary>
    public void SoundButtonClicked()
    {
        if (!gameObject.GetComponent<UserManager>().P_info.SoundOff)
        {

            gameObject.GetComponent<UserManager>().Save_Data();
            
            audioSource.Play();
        }
    }
    
}
