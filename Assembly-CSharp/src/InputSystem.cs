/*
 * Declares an input component with no members, so attaching it adds no behavior.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputSystem : MonoBehaviour {
}
