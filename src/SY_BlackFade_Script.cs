/*
 * Watches the goal script each frame and, the first time it reports a pass, shows a full-screen
 * image and raises its alpha from 0 to 1 over sceneTransitionTime seconds. The isFading flag stops
 * the fade from restarting while the pass stays true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class SY_BlackFade_Script : MonoBehaviour
{
    public float sceneTransitionTime = 2.5f;
    public Image fadePage;
    public SY_GameGoal_Script GameGoalScript;
    public GameObject fadePageObj;
    /// <summary>
    /// Set once the fade begins and never cleared in this script, so the fade starts at most once
    /// per instance.
    /// </summary>
    private bool isFading;

    private void FadePageBlackOut()
    {
        fadePageObj.SetActive(true);
        fadePage.color = new Color(0, 0, 0, 0);
        StartCoroutine(FadeToBlack());
    }


    IEnumerator FadeToBlack()
    {
        float elapsedTime = 0.0f;
        // RGB is captured once; FadePageBlackOut has just set it to black, so only alpha changes
        // during the fade.
        Color color = fadePage.color;

        while (elapsedTime < sceneTransitionTime)
        {
            elapsedTime += Time.deltaTime;

            // For example, 1.25 s into a 2.5 s transition gives alpha 0.5; the clamp holds the
            // last frame at 1.
            float alpha = Mathf.Clamp01(elapsedTime / sceneTransitionTime); // Normalize elapsed time
            fadePage.color = new Color(color.r, color.g, color.b, alpha); // 设置布局颜色及透明度
            yield return null; // Wait for the next frame
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (GameGoalScript.isPassed && !isFading)
        {
            isFading = true;
            FadePageBlackOut();
        }
    }
}
