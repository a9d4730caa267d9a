/*
 * Checks every frame whether all listed detectors report a hit. When they do, it marks the level
 * passed, shows the win display and loads the next scene after 2.5 seconds. Pressing 1 also forces
 * a pass. The fade script polls isPassed to start its fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SY_GameGoal_Script : MonoBehaviour
{
    public List<SY_DetectObject_Script> detectObject_List;
    public GameObject winDisplay;
    public string nextScene;
    public bool isPassed;

    private void CheckPass()
    {
        int totalCount = detectObject_List.Count;
        int detectTrueCount = 0;
        foreach (var detectObj in detectObject_List)
        {
            if (detectObj.isDetected)
            {
                detectTrueCount++;
            }
        }

        // With an empty list both counts are 0, so the level counts as passed at once.
        if (detectTrueCount == totalCount)
        {
            isPassed = true;
            winDisplay.SetActive(true);
        }
        else
        {
            isPassed = false;
            winDisplay.SetActive(false);
        }
    }

    void LoadNextScene()
    {
        if (isPassed)
        {
            StartCoroutine(LoadSceneAfterDelay());
        }
    }

    private void SkipLevel()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            isPassed = true;
        }
    }

    private IEnumerator LoadSceneAfterDelay()
    {
        yield return new WaitForSeconds(2.5f);
        // The next scene is the one after the active scene in build order.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // CheckPass recomputes isPassed from the detectors first, so a pass forced by SkipLevel
        // lasts only for this frame's LoadNextScene call. The coroutine started then keeps
        // running.
        CheckPass();
        SkipLevel();
        LoadNextScene();
    }
}
