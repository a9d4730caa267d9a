/*
 * Starts the game from the menu. EnterNextScene, when nextScene is set, shows a full-screen image
 * fading from transparent to black. In parallel, it waits the same sceneTransitionTime before
 * loading nextScene by name. Because both coroutines use one duration, the load happens around
 * when the image reaches full black.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class SY_MainMenu_Script : MonoBehaviour
{
    public float sceneTransitionTime = 2.5f;
    public string nextScene;
    public string creditPage;
    public GameObject fadePageObj;
    public Image fadePage;

    public void EnterNextScene()
    {
        // A null or empty name skips both the fade and the load.
        if (!string.IsNullOrEmpty(nextScene))
        {
            FadePageBlackOut();
            StartCoroutine(LoadSceneAfterDelay());
        }
    }

    private void FadePageBlackOut()
    {
        fadePageObj.SetActive(true);
        // The fade starts from fully transparent black; FadeToBlack keeps these RGB values and
        // changes only alpha.
        fadePage.color = new Color(0, 0, 0, 0);
        StartCoroutine(FadeToBlack());
    }

    IEnumerator FadeToBlack()
    {
        float elapsedTime = 0.0f;
        Color color = fadePage.color;

        while (elapsedTime < sceneTransitionTime)
        {
            elapsedTime += Time.deltaTime;

            // For example, 1.25 s into a 2.5 s transition gives alpha 0.5.
            float alpha = Mathf.Clamp01(elapsedTime / sceneTransitionTime); // Normalize elapsed time
            fadePage.color = new Color(color.r, color.g, color.b, alpha); // 设置布局颜色及透明度
            yield return null; // Wait for the next frame
        }
    }

    /// <summary>
    /// Reverses FadeToBlack: alpha is 1 minus the elapsed fraction, so it reads 0.5 at half the
    /// duration and is clamped at 0 at the end.
    /// </summary>
    IEnumerator FadeToClear()
    {
        float elapsedTime = 0.0f;
        Color color = fadePage.color;

        while (elapsedTime < sceneTransitionTime)
        {
            elapsedTime += Time.deltaTime;

            float alpha = Mathf.Clamp01(1 - elapsedTime / sceneTransitionTime); // Normalize elapsed time
            fadePage.color = new Color(color.r, color.g, color.b, alpha); // 设置布局颜色及透明度
            yield return null; // Wait for the next frame
        }
    }

    private IEnumerator LoadSceneAfterDelay()
    {
        // Waits the same sceneTransitionTime as the fade, so the scene loads as the image turns
        // fully black.
        yield return new WaitForSeconds(sceneTransitionTime);
        SceneManager.LoadScene(nextScene);
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
