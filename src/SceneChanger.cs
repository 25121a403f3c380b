/*
 * Loads the scene named by sceneToLoad when the one assigned collider enters this trigger, and
 * ignores every other collider.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChanger : MonoBehaviour
{
    public string sceneToLoad;
    public Collider2D collidableObject;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other == collidableObject)
        {
            SceneManager.LoadScene(sceneToLoad);
        }
    }
}
