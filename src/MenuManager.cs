/*
 * Scene navigation for menu buttons: each public method loads one named scene or quits. On the
 * GameOver scene, Start writes the winner name saved by Manager into the first Text it finds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    [HideInInspector] public Text text;
    void Start()
    {
        if (SceneManager.GetActiveScene().name == "GameOver")
        {
            // FindObjectOfType returns a single Text, and which one it returns is not controlled
            // here when the scene has several.
            text = FindObjectOfType<Text>();
            text.text = PlayerPrefs.GetString("winner") + " wins!";
        }
    }

    void Update()
    {
        
    }

    public void LoadMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void LoadCharacterSelect()
    {
        SceneManager.LoadScene("CharacterSelect");
    }

    public void LoadLevelSelect()
    {
        SceneManager.LoadScene("LevelSelect");
    }

    public void LoadMountaintop()
    {
        SceneManager.LoadScene("Mountaintop");
    }

    public void LoadVolcano()
    {
        SceneManager.LoadScene("Volcano");
    }

    public void LoadIceLake()
    {
        SceneManager.LoadScene("IceLake");
    }

    public void LoadOptions()
    {
        SceneManager.LoadScene("Options");
    }

    public void ExitApplication()
    {
        Application.Quit();
    }
}
