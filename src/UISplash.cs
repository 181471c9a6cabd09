/*
 * Runs the splash screen as a coroutine-driven start-up sequence. Awake keeps the object alive
 * across scene loads and hides the start button. Start waits for audio and game data, fills in the
 * texts, and in the editor may ask for a name. It then either shows a quit popup when offline, or
 * requests login and reveals the start button when the callback returns. OnClickStart takes only
 * the first press and runs the intro or main coroutine. Each of these loads its scene, fades the
 * body out over one second, then destroys this object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TigerForge;

public class UISplash : GameObjectSingleton<UISplash>
{
    [SerializeField]
    private GameObject startButton;

    [SerializeField]
    private Text versionText;

    [SerializeField]
    private CanvasGroup body;

    [SerializeField]
    private Text guide01;

    [SerializeField]
    private Text guide02;

    /// <summary>
    /// Set on the first start press so repeated clicks during the scene load do nothing.
    /// </summary>
    private bool started;

    protected override void Awake()
    {
        base.Awake();
        // Kept across the scene load so the fade can play over the new scene; the load coroutines
        // destroy the object afterwards.
        DontDestroyOnLoad(gameObject);
        startButton.SetActive(false);
        versionText.text = "Ver. " + Application.version;

        FirebaseManager.Instance.ReportFunnels(Funnel.app_launch);
    }

    protected IEnumerator Start()
    {
        yield return new WaitUntil(() => { return AudioManager.IsLoaded(); });
        // The null check runs first because the GameManager instance may not exist yet.
        yield return new WaitUntil(() => { return GameManager.Instance != null && GameManager.Instance.DataLoaded; });

        AudioManager.PlayBGM(BGM.BGM_Splash, 0);
        AudioManager.PlayAmbience(BGM.ambient_battle);

        guide01.text = MetaDataLoader.Instance.GetLocalizeText(Localize.MSG_WELCOME);
        guide02.text = MetaDataLoader.Instance.GetLocalizeText(Localize.MSG_DATA_WARNING);

        // Editor-only: when no name is stored, this waits until the name popup has fully hidden
        // before the network check.
        if (Application.isEditor && string.IsNullOrEmpty(DataManager.Instance.UserData.userName))
        {
            UEPopup pop = NameInputPop.ShowPopup();
            yield return new WaitUntil(() => pop.CompleteHide);
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            string title = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
            string msg = MetaDataLoader.Instance.GetLocalizeText(Localize.MSG_CHECK_NETWORK);
            string button = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
            MessagePop.ShowPopup(title, msg, button, () => { Application.Quit(); }, null, null);
        }
        else
        {
            LoadingPop.ShowPopup();
            NetworkManager.Instance.RequestLogin((result, config) =>
            {
                LoadingPop.HidePopup();
                // The button is shown on every login result. Only a "401" result also raises the
                // quitting popup, and other failures leave the button usable.
                startButton.SetActive(true);

                // A non-null config is treated as a successful login.
                if (config != null)
                {
                    FirebaseManager.Instance.ReportFunnels(Funnel.login_server);
                    if (NetworkManager.User != null) NetworkManager.Instance.UpdateNetworkUser();
                }
                else if (result.Equals("401"))
                {
                    string title = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_NOTICS);
                    string msg = MetaDataLoader.Instance.GetLocalizeText(Localize.MSG_BLACK_USER);
                    string button = MetaDataLoader.Instance.GetLocalizeText(Localize.COMMON_BTN_OK);
                    MessagePop.ShowPopup(title, msg, button, () => { Application.Quit(); }, null, null);
                }
            });
        }
    }

    public void OnClickStart()
    {
        if (started) return;

        started = true;
        startButton.SetActive(false);
        AudioManager.PlaySFX(SFX_UI.button_click);
        FirebaseManager.Instance.UserVisit();

        if (DataManager.Instance.UserData.showIntro) StartCoroutine(LoadIntroScene());
        else StartCoroutine(LoadMainScene());
    }

    private IEnumerator LoadIntroScene()
    {
        FirebaseManager.Instance.ReportFunnels(Funnel.scenario_start);
        yield return GameSceneManager.Instance.LoadSceneAsync(Scene.INTRO);
        yield return new WaitForEndOfFrame();

        AudioManager.StopAmbience();
        float duration = 1f;
        // Unscaled time keeps the fade at one second even when timeScale changes. At 60 fps alpha
        // falls by about 0.017 per frame over roughly 60 frames.
        for (float acc = 0; acc < duration; acc += Time.unscaledDeltaTime)
        {
            body.alpha = Mathf.Lerp(1f, 0f, acc / duration);
            yield return new WaitForEndOfFrame();
        }

        Destroy(gameObject);
    }

    private IEnumerator LoadMainScene()
    {
        yield return GameSceneManager.Instance.LoadSceneAsync(Scene.MAIN);
        yield return new WaitForEndOfFrame();
        // Unlike the intro path, the fade waits for the theme coroutine to finish.
        yield return GameManager.Instance.PlayTheme();

        AudioManager.StopAmbience();
        float duration = 1f;
        for (float acc = 0; acc < duration; acc += Time.unscaledDeltaTime)
        {
            body.alpha = Mathf.Lerp(1f, 0f, acc / duration);
            yield return new WaitForEndOfFrame();
        }

        Destroy(gameObject);
    }
}
