using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SY_LevelSelector_ButtonScript : MonoBehaviour
{
    public string sceneName;

    /// <summary>
    /// The null check does not catch an empty sceneName set in the Inspector.
    /// </summary>
    public void LoadNextScene()
    {
        if (sceneName != null)
        {
            StartCoroutine(LoadSceneAfterDelay());
        }
    }

    /// <summary>
    /// The 0.5 second wait gives the button's own animation time to play before the scene changes.
    /// </summary>
    private IEnumerator LoadSceneAfterDelay()
    {
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene(sceneName);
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
