/*
 * Tracks the player's health, starting it full and pushing each change to the health bar. When
 * health reaches zero or below, the player is marked dead and onDeath fires.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class PlayerHealth : MonoBehaviour
{
    public int maxHealth = 100;
    public int currentHealth;

    public bool isDead { get; private set; }

    public UnityEvent onDeath;

    public HealthBar healthBar;


    void Start()
    {
        currentHealth = maxHealth;
        healthBar.SetMaxHealth(maxHealth);
    }

    public void TakeDamage(int damage)
    {
        currentHealth -= damage;

        healthBar?.SetHealth(currentHealth);

        // Fires on the first death only, not again on later hits.
        if (currentHealth <= 0 && !isDead)
        {
            isDead = true;
            Debug.Log("Player is dead.");
            onDeath.Invoke();
        }
    }
}
