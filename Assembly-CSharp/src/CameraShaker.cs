/*
 * Shakes the camera by jittering its local position around the spot it held when enabled, while
 * shakeDuration counts down, and mutes its audio when sound is off. Player settings come from the
 * UserManager on MainSystem, or on System when MainSystem is absent, and are looked up again each
 * frame.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour
{
    public Transform camTransform;


    public float shakeDuration;
    public float shakeAmount = 0.7f;

    public float decreaseFactor = 1.0f;
    Vector3 originalPos;

    /// <summary>
    /// Awake runs before OnEnable, so camTransform is set before originalPos is read from it.
    /// </summary>
    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }

    }
    void Start()
    {
        if(GameObject.Find("MainSystem") != null)
        {
            if (GameObject.Find("MainSystem").GetComponent<UserManager>().P_info.SoundOff)
            {
                AudioSource[] temp = gameObject.GetComponents<AudioSource>();
                for (int i = 0; i < temp.Length; i++)
                {
                    temp[i].mute = true;
                }
            }
        }
        else if(GameObject.Find("System").GetComponent<UserManager>().P_info.SoundOff)
        {
            AudioSource[] temp = gameObject.GetComponents<AudioSource>();
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i].mute = true;
            }
        }
    }

    void OnEnable()
    {
        originalPos = camTransform.localPosition;
    }

    void Update()
    {
        if (GameObject.Find("MainSystem") != null)
        {
            // While ShakeOff is set, nothing below runs, so the position is left as it is.
            if (!GameObject.Find("MainSystem").GetComponent<UserManager>().P_info.ShakeOff) { 
                if (shakeDuration > 0)
                {
                    // Each frame picks a fresh random offset of up to shakeAmount from the rest
                    // position, so the jitter never drifts.
                    camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

                    // With decreaseFactor 1, a shakeDuration of 0.5 lasts about half a second; a
                    // larger decreaseFactor shortens it.
                    shakeDuration -= Time.deltaTime * decreaseFactor;
                }
                else
                {
                    shakeDuration = 0f;
                    camTransform.localPosition = originalPos;
                }
            }
        }
        else if (!GameObject.Find("System").GetComponent<UserManager>().P_info.ShakeOff)
        {
            if (shakeDuration > 0)
            {
                camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

                shakeDuration -= Time.deltaTime * decreaseFactor;
            }
            else
            {
                shakeDuration = 0f;
                camTransform.localPosition = originalPos;
            }
        }
    }
}
