/*
 * Sets the sorting order of this object's SortingGroup and SpriteRenderer from its height, so
 * lower objects draw in front. Static objects sort once in Start, and the rest sort every frame.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class SorterPlease : MonoBehaviour
{
    public bool staticObject;
    SpriteRenderer spriteRenderer;
    SortingGroup sortingGroup;

    public Transform sortTransform;
    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        sortingGroup = GetComponent<SortingGroup>();
        Sort();
    }

    // Update is called once per frame
    void Update()
    {
        if (!staticObject)
        {
            Sort();
        }
    }

    void Sort()
    {
        var transformToUse = sortTransform == null ? transform : sortTransform;

        // Scaling by 100 lets 0.01-unit steps change the order: y 2.5 gives -250 and y -1 gives
        // 100.
        var sortingOrder = -Mathf.RoundToInt(transformToUse.position.y * 100);


        if (sortingGroup != null)
        {
            sortingGroup.sortingOrder = sortingOrder;
        }

        if (spriteRenderer != null)
        {
            spriteRenderer.sortingOrder = sortingOrder;
        }
    }
}
