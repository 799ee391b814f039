/*
 * Feeds the per-player HUD slots. setupUI activates one slot per player and copies lives,
 * dizziness, stamina and scaled bounciness from each bear into its UIPlayerManager. started stays
 * false in this class, so Update calls setupUI every frame while the count is from 1 to 8, and the
 * HUD tracks the bears as they change.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public List<GameObject> playerSlots;
    public List<GameObject> playerList;
    public int numberOfPlayers;
    
    public float dizziness;
    public float bounciness;
    public float stamina;
    public int powerUp;

    public bool started;

    void Awake()
    {
        started = false;
        bounciness = 0.0f;
        stamina = 100.0f;
        // Four players is the default until Manager.SpawnPlayers sets the real count and player
        // list.
        numberOfPlayers = 4;
        dizziness = 1.0f;
        powerUp = 0;
    }
    
    void Start()
    {
        if (this.GetComponent<Canvas>().worldCamera == null)
        {
            this.GetComponent<Canvas>().worldCamera = Camera.main;
        }
    }

    void Update()
    {
        if (!started && numberOfPlayers < 9 && numberOfPlayers > 0)
        {
            setupUI();
        }
    }
    
    public void setupUI()
    {      
        for(int i = 0; i < numberOfPlayers; i++)
        {
            playerSlots[i].SetActive(true);
            
            UIPlayerManager playerTracker = playerSlots[i].GetComponent<UIPlayerManager>();

            playerTracker.playerBounciness = bounciness;
            playerTracker.playerDesignation = (i + 1);

            // A destroyed bear compares equal to null under Unity's object equality, so its slot
            // shows zero lives and stamina.
            if (playerList[i] != null)
            {
                playerTracker.playerLives = playerList[i].GetComponent<BearInfo>().lives;
                playerTracker.playerDizziness = playerList[i].GetComponent<Vehicle>().dizzy;
                playerTracker.playerStamina = playerList[i].GetComponent<Vehicle>().stamina;
                playerTracker.playerBounciness = playerList[i].GetComponent<Vehicle>().bounceScalar * playerList[i].GetComponent<Vehicle>().bear.BouncinessModifier;
            }
            else
            {
                playerTracker.playerLives = 0;
                playerTracker.playerStamina = 0.0f;
            }
        }
    }
}
