/*
 * A floating pickup lasting five seconds: any trigger contact destroys it, and a Player-tagged
 * toucher first gets the bounciness boost.
 */
using UnityEngine;

public class BouncinessBoost : PowerUp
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
            other.GetComponent<Vehicle>().StartBouncinessPowerUp(duration);
        }
        Destroy(gameObject);
    }
}
