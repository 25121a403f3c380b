using UnityEngine;

/// <summary>
/// Empty behaviour; Start does nothing.
/// </summary>
public class NewBehaviourScript : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }


}
