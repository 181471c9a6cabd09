/*
 * Loads scenes by passing the Scene enum's integer value to Unity as a build index, either
 * synchronously or asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneManager : GameObjectSingleton<GameSceneManager>
{
    public void LoadScene(Scene scene)
    {
        SceneManager.LoadScene((int) scene);
    }

    public AsyncOperation LoadSceneAsync(Scene scene)
    {
        return SceneManager.LoadSceneAsync((int) scene);
    }
}
