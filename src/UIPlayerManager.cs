/*
 * Draws one player's HUD slot from the values UIManager pushes each frame: it hides life icons as
 * lives drop, shows stamina on the second slider, shows bounciness as a multiplier, and toggles a
 * dizziness icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerManager : MonoBehaviour
{
    public int playerDesignation;
    public int playerLives;
    
    public float playerBounciness;
    public float playerStamina;
    public int playerPowerUp;
    public bool playerDizziness;
    public GameObject[] localLives;

    public Slider[] bars;
    public GameObject[] miscEffects;
    public Text bounceValue;

    void Update()
    {
        if (playerLives != 0)
        {
            // Icons are hidden by count: two lives hides icon 2, one life hides icon 1, and zero
            // hides icon 0.
            if (playerLives == 2) {localLives[2].SetActive(false);}
            else if (playerLives == 1) {localLives[1].SetActive(false);}

            bars[1].value = playerStamina;
            // The cast to int happens before the division, so 1500.7 shows as 1.5x.
            bounceValue.text = ((int)playerBounciness / 1000.0f) + "x";
            if (playerDizziness)
            {
                miscEffects[1].GetComponent<Image>().enabled = true;
            }
            else
            {
                miscEffects[1].GetComponent<Image>().enabled = false;
            }
        }
        else
        {
            localLives[0].SetActive(false);
            bars[1].value = 0.0f;
        }
    }
}
