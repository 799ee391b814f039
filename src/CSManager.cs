/*
 * Runs the character-select lobby and carries the choices into a level. On start it maps each
 * connected joystick to either a Joycon list index or a numbered set of input axes. Each frame in
 * the CharacterSelect scene, a submit press from a controller that has not joined spawns a
 * portrait slot, and CharacterSelect slots write their locked choices back into settings. Once two
 * or more players are locked and every joined player is locked, a half-second delay arms the start
 * button. The object survives scene loads so that, in a level scene, it hands settings to
 * Manager.SpawnPlayers, which then destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CSManager : MonoBehaviour
{
    [SerializeField] private GameObject[] characters;
    [SerializeField] private Transform[] portraitPositions;
    [SerializeField] private GameObject playerSlot;
    /// <summary>
    /// One flag per joystick slot, true once that controller has joined; sized by
    /// DetectControllerTypes.
    /// </summary>
    private bool[] added;

    /// <summary>
    /// Eight entries indexed by joystick slot (a slot's addedIndex); an entry's set flag means that
    /// player has locked a color.
    /// </summary>
    public CharacterSettings[] settings;

    /// <summary>
    /// x is 0 for a Joycon and 1 otherwise; y is the Joycon list index when x is 0, or the
    /// one-based axis-name suffix when x is 1.
    /// </summary>
    Vector2Int[] controllerTypes;

    List<Joycon> joycons;

    /// <summary>
    /// runningCR stops PauseBeforeStart from being started twice, and readyToStart turns true only
    /// after that delay.
    /// </summary>
    private bool runningCR;
    private bool readyToStart;
    /// <summary>
    /// Set on the first level frame so players are spawned once.
    /// </summary>
    private bool spawning;

    private MenuManager menuManager;

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        menuManager = FindObjectOfType<MenuManager>();
        joycons = JoyconManager.Instance.j;
        settings = new CharacterSettings[8];
        DetectControllerTypes();
    }
    
    void Update()
    {
        if (SceneManager.GetActiveScene().name == "CharacterSelect")
        {
            // Each block handles one joystick slot: a Joycon slot counts only if JoyconManager
            // holds enough Joycons for its index, and SubmitButtonPressed takes the one-based
            // number.
            if (controllerTypes.Length != 0 && (controllerTypes[0].x != 0 || joycons.Count > controllerTypes[0].y) && !added[0] && SubmitButtonPressed(1))
            {
                added[0] = true;
                AddPlayer(0);
            }
            if (controllerTypes.Length > 1 && (controllerTypes[1].x != 0 || joycons.Count > controllerTypes[1].y) && !added[1] && SubmitButtonPressed(2))
            {
                added[1] = true;
                AddPlayer(1);
            }
            if (controllerTypes.Length > 2 && (controllerTypes[2].x != 0 || joycons.Count > controllerTypes[2].y) && !added[2] && SubmitButtonPressed(3))
            {
                added[2] = true;
                AddPlayer(2);
            }
            if (controllerTypes.Length > 3 && (controllerTypes[3].x != 0 || joycons.Count > controllerTypes[3].y) && !added[3] && SubmitButtonPressed(4))
            {
                added[3] = true;
                AddPlayer(3);
            }
            if (controllerTypes.Length > 4 && (controllerTypes[4].x != 0 || joycons.Count > controllerTypes[4].y) && !added[4] && SubmitButtonPressed(5))
            {
                added[4] = true;
                AddPlayer(4);
            }
            if (controllerTypes.Length > 5 && (controllerTypes[5].x != 0 || joycons.Count > controllerTypes[5].y) && !added[5] && SubmitButtonPressed(6))
            {
                added[5] = true;
                AddPlayer(5);
            }
            if (controllerTypes.Length > 6 && (controllerTypes[6].x != 0 || joycons.Count > controllerTypes[6].y) && !added[6] && SubmitButtonPressed(7))
            {
                added[6] = true;
                AddPlayer(6);
            }
            if (controllerTypes.Length > 7 && (controllerTypes[7].x != 0 || joycons.Count > controllerTypes[7].y) && !added[7] && SubmitButtonPressed(8))
            {
                added[7] = true;
                AddPlayer(7);
            }

            // Joining and locking are checked on every frame, so the prompt text flips back to the
            // join message as soon as anyone unlocks or joins.
            if (AllPlayersReady())
            {
                FindObjectOfType<Text>().text = "PRESS THE BOTTOM CONTROLLER BUTTON TO START";
                if (!readyToStart && !runningCR)
                {
                    StartCoroutine(PauseBeforeStart());
                }
                if (SubmitButtonPressed(1) && readyToStart)
                {
                    StopAllCoroutines();
                    menuManager.LoadLevelSelect();
                }
            }
            else
            {
                FindObjectOfType<Text>().text = "PRESS THE BOTTOM CONTROLLER BUTTON TO JOIN";
            }
        }
        else if ((SceneManager.GetActiveScene().name == "Mountaintop" || SceneManager.GetActiveScene().name == "Volcano" || SceneManager.GetActiveScene().name == "IceLake") && !spawning)
        {
            spawning = true;
            FindObjectOfType<Manager>().SpawnPlayers(settings, characters);
        }
    }

    void DetectControllerTypes()
    {
        string[] joystickNames = Input.GetJoystickNames();
        added = new bool[joystickNames.Length];
        controllerTypes = new Vector2Int[joystickNames.Length];
        int joyconIndex = 0;
        for (int i = 0; i < joystickNames.Length; i++)
        {
            // An empty name or a name of length 16 is treated as a Joycon and takes the next
            // Joycon index. Any other name gets its slot number plus one as its axis suffix.
            // Example: names of lengths 16, 20 and 0 give (0,0), (1,2) and (0,1).
            if (joystickNames[i].Length == 16 || joystickNames[i].Length == 0)
            {
                controllerTypes[i] = new Vector2Int(0, joyconIndex);
                joyconIndex++;
            }
            else
            {
                controllerTypes[i] = new Vector2Int(1, i+1);
            }
            added[i] = false;
        }
    }

    bool SubmitButtonPressed(int playerNumber)
    {
        bool pressValue = false;
        // Left Joycons submit with DPAD_LEFT and right ones with DPAD_RIGHT. Other controllers
        // read the button named A plus the player number, for example A3.
        if (controllerTypes[playerNumber-1].x == 0)
        {
            if (joycons[controllerTypes[playerNumber-1].y].isLeft)
            {
                pressValue = joycons[controllerTypes[playerNumber-1].y].GetButton(Joycon.Button.DPAD_LEFT);
            }
            else
            {
                pressValue = joycons[controllerTypes[playerNumber-1].y].GetButton(Joycon.Button.DPAD_RIGHT);
            }
        }
        else
        {
            pressValue = Input.GetButtonDown("A" + playerNumber);
        }
        return pressValue;
    }

    void AddPlayer(int playerNumber)
    {
        // The prefab's component is set up before cloning, so these public fields are carried into
        // the new instance by Instantiate.
        CharacterSelect cs  = playerSlot.GetComponent<CharacterSelect>();
        cs.controllerType = controllerTypes[playerNumber].x;
        cs.jc_ind = controllerTypes[playerNumber].y;
        cs.addedIndex = playerNumber;
        // The new slot goes to the first empty portrait position; if every position is full,
        // nothing is spawned, though added stays true.
        for (int i = 0; i < portraitPositions.Length; i++)
        {
            if (portraitPositions[i].childCount == 0)
            {
                cs.playerIndex = i;
                Instantiate(playerSlot, portraitPositions[i].position, Quaternion.identity, portraitPositions[i]);
                return;
            }
        }
    }

    public void RemovePlayer(int playerNumber, int index)
    {
        added[playerNumber] = false;

        // Every later occupied portrait moves one position left to close the gap, and its
        // playerIndex drops by one so it matches the new position.
        for (int i = index+1; i < portraitPositions.Length; i++)
        {
            if (portraitPositions[i].childCount != 0)
            {
                Transform nextPlayer = portraitPositions[i].GetChild(0);
                nextPlayer.SetParent(null);
                nextPlayer.GetComponent<CharacterSelect>().playerIndex--;
                nextPlayer.position = portraitPositions[i-1].position;
                nextPlayer.SetParent(portraitPositions[i-1]);
            } 
        }
    }

    IEnumerator PauseBeforeRejoin(int addedIndex)
    {
        yield return new WaitForSeconds(0.5f);
        added[addedIndex] = false;
    }

    IEnumerator PauseBeforeStart()
    {
        runningCR = true;
        yield return new WaitForSeconds(0.5f);
        readyToStart = true;
        runningCR = false;
    }

    /// <summary>
    /// Only locked entries count, so an entry left at its default never blocks a color.
    /// </summary>
    public bool ColorTaken(int index)
    {
        for (int i = 0; i < settings.Length; i++)
        {
            if (settings[i].set == true && settings[i].color == index)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ready means two or more locked players and as many locked as joined; for example, 3 joined
    /// with 2 locked returns false.
    /// </summary>
    bool AllPlayersReady()
    {
        int addedCount = 0;
        int settingsCount = 0;
        for (int i = 0; i < added.Length; i++)
        {
            if (added[i]) {addedCount++;}
            if (settings[i].set) {settingsCount++;}
        }
        if (settingsCount > 1 && addedCount == settingsCount)
        {
            return true;
        }
        // A false result also disarms the start button, so the half-second delay runs again the
        // next time everyone is ready.
        readyToStart = false;
        return false;
    }
}
