/*
 * Drives one player's portrait slot in the lobby. Each frame it reads the slot's controller,
 * either a Joycon by index or axes and buttons suffixed with jc_ind. The stick cycles colors under
 * a quarter-second cooldown, select locks a color nobody has taken, deselect unlocks, and deselect
 * while unlocked leaves the lobby. Locking and unlocking copy currentSetting into
 * CSManager.settings at addedIndex; leaving calls CSManager.RemovePlayer and destroys the slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelect : MonoBehaviour
{
    [SerializeField] private Sprite[] colors;
    [SerializeField] private Sprite defaultColor;

    private Transform selector;
    private Image portrait;

    public CharacterSettings currentSetting;
    private bool ready;
    private CSManager csm;
    public int controllerType;
    public int playerIndex;
    /// <summary>
    /// addedIndex is the joystick slot in CSManager; playerIndex is the portrait position, which
    /// RemovePlayer shifts down.
    /// </summary>
    public int addedIndex;

    List<Joycon> joycons;
    public float[] stick;
    public int jc_ind;
    Joycon jc;

    Joycon.Button select;
    Joycon.Button deselect;

    private bool menuCooldown;

    void Start()
    {
        joycons = JoyconManager.Instance.j;
        selector = transform.Find("Selector");
        portrait = transform.Find("PortraitMain").GetComponent<Image>();
        ready = false;
        // A color of -1 means nothing has been chosen, so select is refused until the stick has
        // moved once.
        currentSetting = new CharacterSettings
        {
            color = -1,
            bearType = 1,
            joystickType = controllerType,
            joystickNumber = jc_ind
        };
        csm = FindObjectOfType<CSManager>();
    }

    void Update()
    {
        // invert flips the sign of stick[1] for left Joycons, which reverses the direction that
        // steps forward.
        int invert = 1;
        if (controllerType == 0)
        {
            jc = joycons[jc_ind];
            stick = jc.GetStick();
            if (jc.isLeft)
            {
                select = Joycon.Button.DPAD_LEFT;
                deselect = Joycon.Button.DPAD_DOWN;
                invert = -1;
            }
            else
            {
                select = Joycon.Button.DPAD_RIGHT;
                deselect = Joycon.Button.DPAD_UP;
            }
        }
        else
        {
            // stick[1] is the horizontal axis, the one the color cycling below reads.
            stick = new float[]{Input.GetAxisRaw("Vertical"+jc_ind), Input.GetAxisRaw("Horizontal"+jc_ind)};
        }

        if (!menuCooldown && !ready)
        {
            // A push past 0.75 either way steps the color and wraps around. From -1, a right push
            // gives 0 and a left push gives the last color; from the last color, right wraps to 0.
            if (stick[1] * invert > 0.75f)
            {
                currentSetting.color++;
                if (currentSetting.color >= colors.Length)
                {
                    currentSetting.color = 0;
                }
                portrait.sprite = colors[currentSetting.color];

                // The cooldown stops one held push from stepping the color on every frame.
                StartCoroutine(SelectorFreeze());
            }
            else if (stick[1] * invert < -0.75f)
            {
                currentSetting.color--;
                if (currentSetting.color < 0)
                {
                    currentSetting.color = colors.Length - 1;
                }
                portrait.sprite = colors[currentSetting.color];
                
                StartCoroutine(SelectorFreeze());
            }
        }
        
        if (!ready)
        {
            if ((controllerType == 0 && jc.GetButtonDown(select)) || (controllerType == 1 && Input.GetButtonDown("A"+jc_ind)))
            {
                // Returning after the lock keeps this frame from running the checks below.
                if (currentSetting.color != -1 && !csm.ColorTaken(currentSetting.color))
                {
                    ready = true;
                    currentSetting.set = true;
                    csm.settings[addedIndex] = currentSetting;
                    selector.gameObject.SetActive(false);
                    return;
                }
            }
        }
        if (ready)
        {
            // Deselect is also the leave button. The cooldown started here and the return both
            // stop the same press from going on to remove the player.
            if ((controllerType == 0 && jc.GetButtonDown(deselect)) || (controllerType == 1 && Input.GetButtonDown("B"+jc_ind)))
            {
                ready = false;
                currentSetting.set = false;
                csm.settings[addedIndex] = currentSetting;
                selector.gameObject.SetActive(true);
                StartCoroutine(SelectorFreeze());
                return;
            }
        }

        if (!ready && !menuCooldown)
        {
            if ((controllerType == 0 && jc.GetButtonDown(deselect)) || (controllerType == 1 && Input.GetButtonDown("B"+jc_ind)))
            {
                // Coroutines are stopped before the slot is destroyed; RemovePlayer reopens the
                // joystick slot and moves later portraits left.
                StopAllCoroutines();
                csm.RemovePlayer(addedIndex, playerIndex);
                Destroy(gameObject);
            }
        }
    }

    IEnumerator SelectorFreeze()
    {
        menuCooldown = true;
        yield return new WaitForSeconds(0.25f);
        menuCooldown = false;
    }
}
