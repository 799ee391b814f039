/*
 * Holds one bear's lives and alive flag. On start it gives its first child the first loaded bear
 * material and its second child the bumper material picked by bearNumber. Manager reads isAlive
 * and lives after LoseLife to respawn or remove the bear.
 */
using System.Collections.Generic;
using UnityEngine;

public class BearInfo : MonoBehaviour
{
    public int bearNumber;
    public int lives;
    public bool isAlive;
    public GameObject playerSpawnPoint;

    private List <Material> bumperMats;
    private List<Material> bearMats;
    private Material bearMat;
    private Material bumperMat;

    void Start()
    {
        lives = 3;
        isAlive = true;
        bumperMats = new List<Material>();
        bearMats = new List<Material>();
        // Each loaded asset is cast to Material, so the cast throws if anything else sits in these
        // folders.
        foreach( Object mats in Resources.LoadAll("Materials/Bumper/"))
        {
            bumperMats.Add((Material)mats);
        }
        foreach (Object mats in Resources.LoadAll("Materials/Bear/"))
        {
            bearMats.Add((Material)mats);
        }
        this.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material = bearMats[0];
        // bearNumber indexes the bumper list, so it must be below the number of bumper materials.
        this.transform.GetChild(1).gameObject.GetComponent<MeshRenderer>().material = bumperMats[bearNumber];
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void LoseLife()
    {
        // At zero lives the call does nothing, and isAlive keeps its value.
        if (lives > 0)
        {
            lives--;
            isAlive = false;
        }
    }
}
