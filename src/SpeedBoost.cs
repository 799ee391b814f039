/*
 * The same floating pickup, but it grants a five-second speed boost to a Player-tagged toucher and
 * then destroys itself on any contact.
 */
using UnityEngine;

public class SpeedBoost : PowerUp
{
    protected override void Start()
    {
        duration = 5.0f;
        base.Start();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            other.GetComponent<Vehicle>().StartSpeedPowerUp(duration);
        }
        Destroy(gameObject);
    }
}
