/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using Parse;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ParseSystem : MonoBehaviour
{   
    
}
