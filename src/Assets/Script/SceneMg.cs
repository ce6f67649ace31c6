/*
 * Button hooks that load the Connection, EndGame and Intro scenes locally by name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneMg : MonoBehaviour
{
    public void moveToConnection()
    {
        SceneManager.LoadScene("Connection");
    }

    public void moveToEndGame()
    {
        SceneManager.LoadScene("EndGame");
    }

    public void moveToStartGame()
    {
        SceneManager.LoadScene("Intro");
    }
}
