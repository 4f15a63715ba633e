/*
 * Shows root coverage as a fill bar and a spread-over-max text. Both are reset to zero on enable
 * and refreshed whenever the coverage-added channel raises.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScoreDisplay : MonoBehaviour
{
    private GameManager _gameManager;
    
    [SerializeField] Image _scoreBar;
    [SerializeField] TextMeshProUGUI _scoreText;

    [SerializeField] private VoidEventChannelSO _rootCoverageAddedEvent;

    private void OnEnable()
    {
        _gameManager = GameManager.instance;
        _rootCoverageAddedEvent.OnEventRaised += OnRootCoverageAdded;

        _scoreBar.fillAmount = 0;
        _scoreText.SetText("0");
    }
    private void OnRootCoverageAdded()
    {
        UpdateFillAmount();
        UpdateScoreText();
    }
    private void UpdateFillAmount()
    {
        // A coverage of 75 percent becomes a fill of 0.75, and the bar tweens there linearly over
        // one second on unscaled time.
        float toFill = _gameManager._currentRootCoveragePercent / 100f;
        DOTween.To(() => _scoreBar.fillAmount, x => _scoreBar.fillAmount = x, toFill, 1).SetEase(Ease.Linear).SetUpdate(true);
    }
    private void UpdateScoreText()
    {
        // The tile count is read straight from GridPathFinder rather than from GameManager.
        _scoreText.SetText($"{GridPathFinder.instance.TilesSpread}/\n{_gameManager._rootCoverageMax}");
    }
    private void OnDisable()
    {
        _rootCoverageAddedEvent.OnEventRaised -= OnRootCoverageAdded;
    }
}
