/*
 * Loads the scene at build index 1 on the first key press, and only once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChange : MonoBehaviour
{
    private bool loading;

    void Update()
    {
        if (!loading)
            if (Input.anyKey)
            {
                SceneManager.LoadScene(1, LoadSceneMode.Single);
                loading = true;
            }
    }

}
