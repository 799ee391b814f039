/*
 * Runs a match in a level. SpawnPlayers, called by CSManager after the level loads, instantiates
 * one bear prefab per locked setting at successive spawn points and hands the player list to the
 * UI and PegManager. Each frame it pins the listed objects to a fixed height, respawns bears that
 * lost a life, and removes bears with no lives left. When exactly one player remains, it stores
 * the winner's name in PlayerPrefs and loads GameOver.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Manager : MonoBehaviour
{
    public GameObject[] gameObjects;
    List<GameObject> players;
    public PegManager pegManager;
    private float timeLeft;
    public Text text;

    void Start()
    {
        players = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));
    }

    void Update()
    {
        for(int i = 0; i < gameObjects.Length; i++)
        {
            // Only y is overwritten, so these objects keep their x and z but stay at height 0.125.
            gameObjects[i].transform.position = new Vector3(gameObjects[i].transform.position.x, 0.125f, gameObjects[i].transform.position.z);
        }

        timeLeft += Time.deltaTime;
        CheckPlayers();
        CheckGameEnd();
    }

    /// <summary>
    /// Cycles controlType through 0, 1, 2 and back to 0 for every player whose jc_ind matches.
    /// </summary>
    private void ChangeControlType(int playerIndex)
    {
        foreach(GameObject A in players)
        {
            if (A.GetComponent<Vehicle>().jc_ind == playerIndex)
            {
                if (A.GetComponent<Vehicle>().controlType == 2)
                {
                    A.GetComponent<Vehicle>().controlType = 0;
                }
                else
                {
                    A.GetComponent<Vehicle>().controlType++;
                }
            }
        }
    }
    
    private void CheckPlayers()
    {
        // Iterating over a copy lets bears be removed and destroyed inside the loop.
        foreach(GameObject A in players.ToArray())
        {
            // Dropping below y 260 costs a life. LoseLife clears isAlive, so the check below
            // respawns the bear in the same frame.
            if (A.transform.position.y < 260f)
            {
                A.GetComponent<BearInfo>().LoseLife();
            }

            if (!A.GetComponent<BearInfo>().isAlive && A.GetComponent<BearInfo>().lives > 0)
            {
                A.GetComponent<BearInfo>().isAlive = true;
                A.GetComponent<Vehicle>().fellOffLevel = false;
                A.GetComponent<Vehicle>().hitWhileStruggling = false;
                A.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                A.GetComponent<Rigidbody>().velocity = Vector3.zero;
                A.GetComponent<Vehicle>().stamina = 100.0f;
                // The respawn clears motion and restores stamina first, then moves the bear to its
                // own spawn point and freezes its y position and x and z rotation.
                A.transform.SetPositionAndRotation(A.GetComponent<BearInfo>().playerSpawnPoint.transform.position, Quaternion.identity);
                A.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationZ;
            }
            else if (A.GetComponent<BearInfo>().lives <= 0)
            {
                players.Remove(A);
                pegManager.bumperCars.Remove(A);
                Destroy(A);
            }
        }
    }

    private void CheckGameEnd()
    {
        // Zero remaining players never triggers this check.
        if (players.Count == 1)
        {
            PlayerPrefs.SetString("winner", "Player " + players[0].GetComponent<BearInfo>().bearNumber);
            SceneManager.LoadScene("GameOver");
        }
    }

    public void SpawnPlayers(CharacterSettings[] characters, GameObject[] prefabs)
    {
        CSManager csm = FindObjectOfType<CSManager>();

        GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");
        int arrInd = 0;

        // arrInd walks the settings in order, so each spawn point takes the next locked entry.
        // Example: with entries 0 and 2 locked and four spawn points, spawn 0 gets entry 0, spawn
        // 1 gets entry 2, and the rest get nothing.
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            for (int j = arrInd; j < characters.Length; j++)
            {
                arrInd = j;
                if (characters[j].set)
                {
                    // The prefab is chosen by color, so the color index must be below the number
                    // of prefabs; the prefab is edited before cloning so the clone carries these
                    // values.
                    GameObject bear = prefabs[characters[j].color];
                    Vehicle vehicle = bear.GetComponent<Vehicle>();
                    vehicle.controlType = characters[j].joystickType;
                    vehicle.jc_ind = characters[j].joystickNumber;
                    vehicle.bearType = Vehicle.BearList.BrownBear;
                    bear.GetComponent<BearInfo>().playerSpawnPoint = spawnPoints[i];
                    Instantiate(bear, spawnPoints[i].transform.position, Quaternion.identity);
                    arrInd++;
                    break;
                }
            }
        }

        // The list is rebuilt by tag, so the new bears must carry the Player tag.
        players = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));

        UIManager uim = FindObjectOfType<UIManager>();
        uim.numberOfPlayers = players.Count;
        uim.playerList = new List<GameObject>(players);
        uim.setupUI();

        // Both managers now share one list object, so the two Remove calls in CheckPlayers act on
        // the same list.
        pegManager.bumperCars = players;

        Destroy(csm.gameObject);
    }
}
