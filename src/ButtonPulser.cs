/*
 * Tweens a transform's scale on pointer enter and exit using DOTween, on unscaled time, so it
 * still runs when Time.timeScale is zero.
 */
using UnityEngine;
using DG.Tweening;

public class ButtonPulser : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] Transform _targetTransform;
    [SerializeField] float _targetScale;
    public void OnPointerEnter()
    {
        // DOKill(true) completes any running scale tween before the new one starts.
        _targetTransform.DOKill(true);
        _targetTransform.DOScale(_targetScale, 0.25f).SetEase(Ease.OutExpo).SetUpdate(true);
    }
    public void OnPointerExit()
    {
        _targetTransform.DOKill(true);
        _targetTransform.DOScale(1f, 0.25f).SetUpdate(true);
    }
}
