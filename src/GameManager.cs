/*
 * A persistent singleton that runs the level flow: starting play from the menu, loading scenes
 * behind a short announcement fade, and judging root coverage. AddRootCoverageScore turns
 * GridPathFinder's spread tile count into a percentage of _rootCoverageMax. Above the required
 * percentage it raises level completed, which this object handles itself by loading the next
 * scene. Below the requirement with no ammo left, it announces "Out of ammo!" and reloads the
 * current level. It then raises the coverage-added event for displays.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    private VariableHolder _variableHolder;

    [Header("Settings")]
    public AudioSource AudioSource;
    [SerializeField] Texture2D cursor;
    [SerializeField] List<LevelDataSO> _levels;
    [SerializeField] CanvasGroup _announcmentCanvas;
    [SerializeField] TextMeshProUGUI _announcmentText;

    [Header("Broadcasting On")]
    [SerializeField] private VoidEventChannelSO _rootCoverageAddedEvent;
    [SerializeField] private VoidEventChannelSO _levelCompletedEvent;

    [Header("Listening To")]
    [SerializeField] private VoidEventChannelSO _levelFailedEvent;

    [Header("Runtime Values")]
    public float _rootCoveragePercentRequired;
    public float _currentRootCoveragePercent;
    public float _rootCoverageMax;

    private void Awake()
    {
        MakeSingleton();
        Cursor.SetCursor(cursor, Vector3.zero, CursorMode.ForceSoftware);
    }
    void OnEnable()
    {
        AudioManager.instance.Play("GGJ_menu");
        // AudioManager.instance and VariableHolder.instance must already exist when this enables.
        _variableHolder = VariableHolder.instance;
        _levelCompletedEvent.OnEventRaised += OnLevelCompleted;
    }
    //Used in buttons
    public void PlayButton()
    {
        LoadNextLevel();
        AudioManager.instance.StopPlaying("GGJ_menu");
        AudioManager.instance.Play("GGJ_music_2");
    }
    void ReloadCurrentLevel()
    {
        StartCoroutine(AnnouncmentScreen("Out of ammo!", true));
    }
    void LoadNextLevel()
    {
        _variableHolder.CurrentLevel++;
        // Wraps after scene 3 back to scene 0, the menu, which LoadLevel loads without level data.
        if (_variableHolder.CurrentLevel >= 4)
        {
            _variableHolder.CurrentLevel = 0;
        }
        LoadLevel(_variableHolder.CurrentLevel);
    }
    void LoadLevel(int levelNumber)
    {
        // Coverage is reset before the scene loads, so the new level starts from zero.
        _currentRootCoveragePercent = 0;
        SceneManager.LoadScene(levelNumber);
        StartCoroutine(AnnouncmentScreen($"Level\n0{levelNumber}"));
        // Level data is indexed one below the scene index, so scene 1 uses _levels[0]; the menu,
        // scene 0, has no level data.
        if (levelNumber > 0)
        {
            _levels[levelNumber -1].LoadData();
        }
    }
    IEnumerator AnnouncmentScreen(string text, bool reloadLevel = false)
    {
        _announcmentText.SetText(text);
        _announcmentCanvas.DOFade(1, 1f);
        // The fade-out starts after 1.25 seconds. With reloadLevel set, the reload waits a further
        // 1.5 seconds, the length of the fade-out.
        yield return new WaitForSeconds(1.25f);
        _announcmentCanvas.DOFade(0, 1.5f);
        if (reloadLevel)
        {
            yield return new WaitForSeconds(1.5f);
            LoadLevel(_variableHolder.CurrentLevel);
        }
        yield return null;
    }
    public void AddRootCoverageScore()
    {
        // For example, 45 tiles spread out of a maximum of 60 gives 75 percent.
        _currentRootCoveragePercent = (GridPathFinder.instance.TilesSpread / _rootCoverageMax) * 100;
        Debug.Log($"Tiles spread = {GridPathFinder.instance.TilesSpread}");
        // A percentage exactly equal to the required value matches neither branch, so the level
        // neither completes nor reloads.
        if (_currentRootCoveragePercent > _rootCoveragePercentRequired)
        {
            _levelCompletedEvent.RaiseEvent();
        }
        else if (_currentRootCoveragePercent < _rootCoveragePercentRequired && !_variableHolder.HasAmmo)
        {
            ReloadCurrentLevel();
        }
        _rootCoverageAddedEvent.RaiseEvent();
    }
    void OnLevelCompleted()
    {
        LoadNextLevel();
    }
    void MakeSingleton()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }
}
