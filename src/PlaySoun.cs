/*
 * Plays the attached AudioSource whenever any collider enters this object's 2D trigger, without
 * checking what entered.
 */
using UnityEngine;

public class PlaySoun : MonoBehaviour
{
    AudioSource source;
    Collider2D soundTrigger;

    private void Awake()
    {
        source = GetComponent<AudioSource>();
        soundTrigger = GetComponent<Collider2D>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        source.Play();
    }
} 
