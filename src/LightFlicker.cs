/*
 * Wobbles a 2D light around its starting local position and varies its inner radius, both driven
 * by Perlin noise sampled along a line that moves with time at the rate frequency.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class LightFlicker : MonoBehaviour
{
    public float frequency;
    public float intensity;

    private Light2D light2D;
    private Vector3 localPos;

    void Start()
    {
        light2D = GetComponent<Light2D>();
        localPos = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 point = Vector2.one * (Time.time * frequency) + new Vector2(0, 124.2f);
        float noiseX = Mathf.PerlinNoise(point.x, point.y);
        float noiseY = Mathf.PerlinNoise(point.x + 620.2f, point.y);

        transform.localPosition = localPos + new Vector3(noiseX - .5f, noiseY - .5f, 0) * intensity;
        // With noise near 0 to 1, the inner radius stays between about half and all of the outer
        // radius.
        light2D.pointLightInnerRadius = light2D.pointLightOuterRadius - (light2D.pointLightOuterRadius * noiseX * .5f);
    }
}
