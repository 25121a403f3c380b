using UnityEngine;

public class Quit : MonoBehaviour
{
    /// <summary>
    /// Quitting does nothing in the editor or in WebGL, so it only logs there.
    /// </summary>
    public void ExitMyGameSadly()
    {
        if (Application.isEditor)
        {
            Debug.Log("Cannot quit in the Unity Editor.");
            return;
        }

        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Debug.Log("Cannot quit in WebGL builds.");
            return;
        }

        Application.Quit();
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
