/*
 * Detects bumper cars that have left the arena. The child positions act as boundary points, and
 * their average is taken as the center. Each frame every car is compared with its nearest point,
 * and cars lying beyond it are told to run CheckStruggling.
 */
using System.Collections.Generic;
using UnityEngine;

public class PegManager : MonoBehaviour
{
    public List<GameObject> bumperCars;
    private Vector3[] pegs;
    private Vector3 avgCenter = Vector3.zero;
    void Start()
    {
        pegs = new Vector3[this.gameObject.transform.childCount];
        for(int i = 0; i < pegs.Length; i++)
        {
            pegs[i] = this.gameObject.transform.GetChild(i).transform.position;
            avgCenter += pegs[i];
        }
        avgCenter /= pegs.Length;

        bumperCars = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));
    }

    void Update()
    {
        for(int i = 0; i < bumperCars.Count; i++)
        {
            if (IsBumperCarOffTerrain(i))
            {
                bumperCars[i].GetComponent<Vehicle>().CheckStruggling();
            }
        }
    }

    private bool IsBumperCarOffTerrain(int bumperCar)
    {
        int minIndex = 0;
        // Squared distances are enough to find the nearest point and avoid a square root.
        float pegDistance = (bumperCars[bumperCar].transform.position - pegs[0]).sqrMagnitude;
        for(int i = 1; i < pegs.Length; i++)
        {
            float tempDistance = (bumperCars[bumperCar].transform.position - pegs[i]).sqrMagnitude;
            if (tempDistance < pegDistance)
            {
                pegDistance = tempDistance;
                minIndex = i;
            }
        }
        Vector3 directionFromFloor = avgCenter - pegs[minIndex];

        // A negative dot product means the car lies on the far side of its nearest point from the
        // center. Example: with the center at the origin, a point at (10,0,0) and a car at
        // (12,0,0), (2,0,0)·(-10,0,0) = -20, so the car counts as off.
        if (Vector3.Dot((bumperCars[bumperCar].transform.position - pegs[minIndex]), directionFromFloor) < 0)
        {
            return true;
        }
        return false;
    }
}
