// Replacement for the health asset's EnemyAI.EnemyHealth: a health pool that TakeDamage lowers;
// once it is gone the fighter is dead, and KillOnce() is true from then on.
using UnityEngine;

namespace EnemyAI
{
    public class EnemyHealth : MonoBehaviour
    {
        public float health = 100f;
        bool dead;

        public bool KillOnce() => dead;

        public void TakeDamage(Vector3 hitPoint, Vector3 hitNormal, float amount, GameObject attacker, GameObject hitEffect)
        {
            if (dead) return;
            health -= amount;
            if (health <= 0f) { health = 0f; dead = true; }
        }
    }
}
