using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs onClick when this object's collider is clicked.
/// </summary>
public class MyButton : MonoBehaviour
{
    public UnityEvent onClick;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnMouseDown()
    {
        Debug.Log("Klik");
        // Throws if onClick is unassigned, since there is no null check here.
        onClick.Invoke();
    }
}
