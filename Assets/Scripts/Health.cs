/*
 * Subtracts damage from HealthPoints and sends OnHealthDead to this object's scripts whenever the
 * result is zero or below.
 */
using UnityEngine;

public class Health : MonoBehaviour {

    public int HealthPoints = 100;

	public void Damage(int damage)
    {
        HealthPoints -= damage;
        if (HealthPoints <= 0)
        {
            SendMessage("OnHealthDead");
        }
    }
}
