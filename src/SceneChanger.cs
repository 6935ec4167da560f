using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// On the lobby's logo: plays its animation, then loads the game scene.
/// </summary>
public class SceneChanger : MonoBehaviour
{
    [SerializeField] private string sceneName = "Game";
    [SerializeField] private float delay = 1f;

    public void LogoAnimate()
    {
        GetComponent<Animation>().Play();
        Invoke("ChangeScene", delay);
    }

    void ChangeScene()
    {
        SceneManager.LoadScene(sceneName);
    }
}
