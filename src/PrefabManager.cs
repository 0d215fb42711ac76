/*
 * Holds shared prefabs for other scripts and restarts the level: ReloadLevel starts a coroutine
 * that waits three seconds and then loads the scene named Main. The first Awake claims the static
 * instance, and later copies only log a warning.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PrefabManager : MonoBehaviour
{
    public static PrefabManager instance;

    [Header("Effets")]
    [SerializeField] private GameObject pref_ExplosionSang;

    void Awake()
    {
        // Je suis le 1er SINGLETON du jeu (instance doit être vide)
        if (instance != null)
        {
            Debug.LogWarning("More than one instance of PrefabManager found !");
            return;
        }
        instance = this;
    }

    public GameObject GetParticles_ExplosionSang()
    {
        return pref_ExplosionSang;
    }
    public void ReloadLevel()
    {
        StartCoroutine("RestartLevel");
    }
    private IEnumerator RestartLevel()
    {
        yield return new WaitForSeconds(3);
        SceneManager.LoadScene("Main");
    }
}
