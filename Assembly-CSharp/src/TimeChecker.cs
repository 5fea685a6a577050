/*
 * Component whose Start does nothing.
 */
using UnityEngine;

public class TimeChecker : MonoBehaviour
{
    void Start()
    {

    }
}
