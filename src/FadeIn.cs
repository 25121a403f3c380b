using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Fades this sprite from opaque to transparent over fadeDuration, then raises onFadeInComplete
/// once and disables itself.
/// </summary>
public class FadeIn : MonoBehaviour
{
    public float fadeDuration = 2f;
    public UnityEvent onFadeInComplete;


    SpriteRenderer spriteRenderer;
    Color currentColor;
    float timer;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        currentColor = spriteRenderer.color;
        // Forces full opacity at start whatever alpha the sprite had in the scene.
        currentColor.a = 1f;
        spriteRenderer.color = currentColor;
    }

    // Update is called once per frame
    void Update()
    {
        if (timer < fadeDuration)
        {
            // With fadeDuration 2 and timer 0.5, alpha is 0.75.
            currentColor.a = 1f - (timer / fadeDuration);

            spriteRenderer.color = currentColor;
            timer += Time.deltaTime;
        }
        else
        {
            onFadeInComplete?.Invoke();
            // Disabling stops Update, so the completion event fires only once.
            this.enabled = false;
        }
    }
}
