/*
 * OptionClick and OptionClose each set the matching trigger, OptionClick or OptionClose, on the
 * assigned Animator.
 */
using UnityEngine;

public class OptionAnim : MonoBehaviour {
    public Animator animator;

    public void OptionClick()
    {
        animator.SetTrigger("OptionClick");
    }
    public void OptionClose()
    {
        animator.SetTrigger("OptionClose");
    }
}
