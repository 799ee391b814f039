/*
 * Base for pickups: each spins about world y and bobs around its starting position. When
 * destroyed, it tells its spawner that the zone is empty, so a new pickup gets scheduled.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour
{
    private Vector3 posOffset;
    private Vector3 tempPos;
    public PowerUpSpawner spawnZone;

    float verticalFrequency = 2.0f;
    float verticalAmplitude = 2.0f;
    float rotationalMovement = 100.0f;

    protected float duration;

    // Start is called before the first frame update
    protected virtual void Start()
    {
        posOffset = transform.position;
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        transform.Rotate(new Vector3(0, Time.deltaTime * rotationalMovement, 0), Space.World);
        tempPos = posOffset;
        // Amplitude 2 and sin(t·π·2) give a full bob every second.
        tempPos.y += Mathf.Sin(Time.fixedTime * Mathf.PI * verticalFrequency) * verticalAmplitude;
        transform.position = tempPos;
    }

    protected virtual void OnDestroy()
    {
        // spawnZone is assigned by PowerUpSpawner right after instantiation.
        spawnZone.hasPowerUp = false;
    }
}
