/*
 * Plays the intro as a chain of story steps. Each step swaps background and character objects and
 * types out localized text one character at a time. Start launches the first step, and each step
 * then starts the next through MoveToNext. After the last step, or on a skip, LoadMainScene
 * records that the intro was seen and moves to the main scene. The object is kept across that
 * scene load so it can finish the transition, and then it destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// One intro step: a background index, a character index where 0 means no character, and the
/// localized text key.
/// </summary>
[Serializable]
public class IntroStory
{
    public int bgIndex;
    public int chaIndex;
    public Localize storyLocalize;
    public bool clickToNext;
}


public class UIIntro : GameObjectSingleton<UIIntro>
{
    [SerializeField] private GameObject uiObject;

    [SerializeField] private GameObject storyObject;
    [SerializeField] private Text storyText;
    [SerializeField] private LimitVisibleCharacters limitVisibleCharacters 	= null;

    public List<IntroStory> stories;

    [SerializeField] private GameObject[] bgObjects = null;
    [SerializeField] private GameObject[] chaObjects = null;

    /// <summary>
    /// Set once the move to the main scene begins; after that, both skip and forward clicks are
    /// ignored.
    /// </summary>
    bool started = false;
    bool textSkipped = false;

    /// <summary>
    /// Both start at 0, so background 0 is taken to be active and no character is taken to be shown
    /// when the intro begins.
    /// </summary>
    int lastBgIndex = 0;
    int lastChaIndex = 0;
    Localize lastStory;

    int currentIndex = 0;

    protected override void Awake()
    {
        base.Awake();

        if (GameObjectSingleton<GameManager>.Instance == null) // 처음 시작하는 상태가 인트로 씬이라면 메인으로 
        {
            SceneManager.LoadScene(0);
            return;
        }
        else DontDestroyOnLoad(gameObject);
    }

    protected IEnumerator Start()
    {
        AudioManager.PlayBGM(BGM.BGM_Intro, 0f);

        yield return new WaitForSeconds(0.5f);

        storyObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        StartCoroutine(PlayStory(currentIndex));
    }

    public void OnClickSkip()
    {
        if (started) return;
        started = true;

        StopAllCoroutines();
        AudioManager.PlaySFX(SFX_UI.button_click);

        StartCoroutine(LoadMainScene());
    }

    public void OnClickForawrd()
    {
        if (started) return;
        // A click while text is still typing only reveals the rest of the line. A click after
        // typing has finished stops the step's pending two-second wait and advances at once.
        if (limitVisibleCharacters.visibleCharacterCount < storyText.text.Length) textSkipped = true;
        else
        {
            StopAllCoroutines();
            MoveToNext();
        }
    }

    IEnumerator PlayStory(int index)
    {
        currentIndex = index;
        IntroStory currentStory = stories[index];

        if (currentStory.bgIndex != lastBgIndex)
        {
            bgObjects[lastBgIndex].SetActive(false);
            bgObjects[currentStory.bgIndex].SetActive(true);
            lastBgIndex = currentStory.bgIndex;
        }

        if (currentStory.chaIndex != lastChaIndex)
        {
            // Character indices are shifted by one, so chaIndex 2 turns on chaObjects[1], and 0
            // hides every character.
            if (lastChaIndex > 0) chaObjects[lastChaIndex - 1].SetActive(false);
            if (currentStory.chaIndex > 0) chaObjects[currentStory.chaIndex - 1].SetActive(true);
            lastChaIndex = currentStory.chaIndex;
        }

        lastStory = currentStory.storyLocalize;

        // story
        string storyText = GameObjectSingleton<MetaDataLoader>.Instance.GetLocalizeText(lastStory);

        yield return StartCoroutine(WriteStory(storyText));

        // Scaled time, so this pause and the typing delay stretch or stop with Time.timeScale.
        yield return new WaitForSeconds(2f);
        
        MoveToNext();
    }

    void MoveToNext()
    {
        if (currentIndex < stories.Count - 1) StartCoroutine(PlayStory(currentIndex + 1));
        else StartCoroutine(LoadMainScene());
    }

    IEnumerator LoadMainScene()
    {
        // Set here as well, so that reaching the end through MoveToNext also blocks further
        // clicks.
        started = true;
        GameObjectSingleton<DataManager>.Instance.UserData.showIntro = false;
        GameObjectSingleton<DataManager>.Instance.SaveUserData();
        GameObjectSingleton<FirebaseManager>.Instance.ReportFunnels(Funnel.scenario_end);

        yield return GameObjectSingleton<GameSceneManager>.Instance.LoadSceneAsync(Scene.MAIN);
        yield return new WaitForEndOfFrame();

        // Hidden only after the main scene has loaded and a frame has drawn, so the scene switch
        // happens behind the intro UI.
        uiObject.SetActive(false);

        yield return GameObjectSingleton<GameManager>.Instance.PlayTheme();

        Destroy(gameObject);
    }

    IEnumerator WriteStory(string story)
    {
        storyText.text = story;
        limitVisibleCharacters.visibleCharacterCount = 0;

        textSkipped = false;
        // An empty story skips the loop. A 20-character line takes about 0.7 seconds, since each
        // character waits 0.035 seconds.
        while (limitVisibleCharacters.visibleCharacterCount < storyText.text.Length)
        {
            limitVisibleCharacters.visibleCharacterCount++;
            yield return new WaitForSeconds(0.035f);

            if (textSkipped) break;
        }

        // Forces the full line to show whether typing ended normally or was cut short by
        // textSkipped.
        limitVisibleCharacters.visibleCharacterCount = storyText.text.Length;
    }
}
