/*
 * Registers itself as the static instance on Awake; BackMap loads the scene named Map.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLost : MonoBehaviour
{
    public static GameLost instance
    {
        get; set;
    }

    void Awake()
    {
        instance = this;
    }

    public void BackMap()
    {
        SceneManager.LoadScene("Map");
    }
}
