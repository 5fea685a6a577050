/*
 * Collects every AudioSource on this object at start, mutes them all when the player's SoundOff
 * setting is on, and plays one by its index.
 */
using UnityEngine;

public class AudioSystem : MonoBehaviour
{

	public AudioSource[] AudioSources;
	void Start ()
    {
        AudioSources = gameObject.GetComponents<AudioSource>();
       if(gameObject.GetComponent<UserManager>().P_info.SoundOff)
        {
            AudioSource[] temp = gameObject.GetComponents<AudioSource>();
            for (int i = 0; i < temp.Length; i++)
            {
               temp[i].mute = true;
            }
        }
	}

    public void Play(int num)
    {
        AudioSources[num].Play();
    }
}
