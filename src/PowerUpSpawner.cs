/*
 * Whenever hasPowerUp is false, it sets the flag, waits ten seconds and spawns a random pickup
 * prefab. The pickup lands at a random x and z inside this object's collider bounds, at the
 * spawner's own height, and clears the flag when it is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpSpawner : MonoBehaviour
{
    public bool hasPowerUp;
    [SerializeField] private GameObject[] powerUps;
    float spawnTimer = 10.0f;
    
    void Update()
    {
        if (hasPowerUp == false)
        {
            // Setting the flag before starting the coroutine stops later frames from starting more
            // timers.
            hasPowerUp = true;
            StartCoroutine(SpawnCooldown());
        }
    }

    IEnumerator SpawnCooldown()
    {
        yield return new WaitForSeconds(spawnTimer);
        SpawnPowerUp();
    }

    void SpawnPowerUp()
    {
        GameObject powerUpChoice = powerUps[UnityEngine.Random.Range(0, powerUps.Length)];
        
        Bounds bounds = GetComponent<Collider>().bounds;
        Vector3 spawnPos = new Vector3(UnityEngine.Random.Range(bounds.min.x, bounds.max.x),
        transform.position.y, UnityEngine.Random.Range(bounds.min.z, bounds.max.z));

        GameObject newPowerUp = Instantiate(powerUpChoice, spawnPos, Quaternion.identity);
        newPowerUp.GetComponent<PowerUp>().spawnZone = this;
    }
}
