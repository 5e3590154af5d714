/*
 * Drives the loading screen: on Start it loads the scene named by LoadManager.Instance.ScenetoLoad
 * asynchronously and shows its progress each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LevelLoader : MonoBehaviour
{
    private GameObject spinner;
    private GameObject spinnerPrefab;
    private GameObject BGM;

    private AsyncOperation m_Loading;
    private UILabel percentageLabel;
    private string szLoading;

    void Start()
    {
        if (spinner == null)
        {
            GameObject.Find("Loader");
            percentageLabel = GameObject.Find("PercentageLabel").GetComponent<UILabel>();
        }

        StartCoroutine(LoadLevel(LoadManager.Instance.ScenetoLoad));
    }

    public void StartLoadingLevel(string sceneToLoad)
    {

    }

    IEnumerator LoadLevel(string sceneToLoad)
    {
        float fTime = Time.time;

        // Cleanup runs before the new load starts.
        LoadManager.Instance.Cleanup();

        m_Loading = Application.LoadLevelAsync(sceneToLoad);

        BGM = GameObject.FindGameObjectWithTag("Music");
        // The music object gets the running operation so it can time its fade to the load.
        BGM.GetComponent<MusicManager>().FadeInMusic(m_Loading, sceneToLoad);

        while (!m_Loading.isDone)
        {
            // Progress 0.45 gives "45%\nLoading...".
            percentageLabel.text = ((int)(m_Loading.progress * 100)).ToString() + "%\nLoading...";

            // Every 0.3 s a dot is added, and the text empties when it would reach four dots.
            if (Time.time - fTime > 0.3f)
            {
                szLoading += ".";
                if (szLoading.Length > 3)
                {
                    szLoading = string.Empty;

                }

                fTime = Time.time;
            }

            yield return null;
        }
    }

    public void ResetBGM()
    {
        // BGM is found only inside LoadLevel, so this needs that coroutine to have started.
        BGM.GetComponent<MusicManager>().Reset();
    }


}
