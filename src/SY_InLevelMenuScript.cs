/*
 * Hides a pause menu at Start and shows or hides it when Escape or Space is pressed. Public
 * methods load the level-selector scene after 0.5 s or the main-menu scene after 1 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SY_InLevelMenuScript : MonoBehaviour
{
    public GameObject pauseMenuObj;
    public string levelSelectorScene;
    public string mainMenuScene;

    public void LoadLevelSelector()
    {
        if (levelSelectorScene != null)
        {
            StartCoroutine(LoadSceneAfterDelay(levelSelectorScene, 0.5f));
        }
    }

    public void LoadMainMenu()
    {
        if (mainMenuScene != null)
        {
            StartCoroutine(LoadSceneAfterDelay(mainMenuScene, 1.0f));
        }
    }

    /// <summary>
    /// Shared by both load methods; only the scene name and the delay differ.
    /// </summary>
    private IEnumerator LoadSceneAfterDelay(string scene, float delay)
    {
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene(scene);
    }

    private void PressToPause()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Space))
        {
            // Either key flips the menu's current visibility; this script does not change the time
            // scale.
            if (pauseMenuObj.activeSelf)
            {
                pauseMenuObj.SetActive(false);
            }
            else
            {
                pauseMenuObj.SetActive(true);
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        pauseMenuObj.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        PressToPause();
    }
}
