using UnityEngine;

namespace steal.character.model
{
    public interface IHealth
    {
        int currentHealth { get; }
        int maxHealth { get; }
        bool isDead { get; }
        void AddHealth(int amount);
    }

    /// <summary>
    /// Health points between 0 and maxHealth; dead at 0.
    /// </summary>
    public class Health : IHealth
    {
        public int currentHealth { get; private set; }
        public int maxHealth { get; private set; }

        public bool isDead
        {
            get { return currentHealth <= 0; }
        }

        public Health()
        {
            maxHealth = 100;
            currentHealth = maxHealth;
        }

        /// <summary>
        /// Negative amounts deal damage; the result is clamped to 0..maxHealth.
        /// </summary>
        public void AddHealth(int amount)
        {
            currentHealth = Mathf.Clamp(currentHealth + amount, 0, maxHealth);
        }
    }
}
