using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLost : MonoBehaviour
{
    public static GameLost intance
    {
        get; set;
    }

    void Awake()
    {
        intance = this;
    }

    public void BackMap()
    {
        SceneManager.LoadScene("Map");
    }
}
