/*
 * Zooms an orthographic camera in to follow the fired seed, then eases it back after a wall hit.
 * OnEnable records the default size and position. When a seed fires, the size tweens to 10 over
 * one second and FixedUpdate moves 10% of the way toward the seed each step. On a wall hit,
 * following stops and the size and position both tween back over two seconds.
 */
using UnityEngine;
using DG.Tweening;

public class CameraLogic : MonoBehaviour
{
    [SerializeField] private VoidEventChannelSO _seedFiredEvent;
    [SerializeField] private VoidEventChannelSO _wallHitEvent;

    float _defaultcameraSize;
    Vector3 _defaultPosition;
    Vector3 _targetPosition;
    float _zoomedInCameraSize = 10;
    float _smoothSpeedIn = 0.1f;
    float _smoothSpeedOut = 0.025f;

    Transform _target;
    bool _aimAtSeed;
    private void OnEnable()
    {
        _seedFiredEvent.OnEventRaised += OnSeedFired;
        _wallHitEvent.OnEventRaised += onWallHit;

        _defaultcameraSize = GetComponent<Camera>().orthographicSize;
        _defaultPosition = transform.position;
    }
    private void onWallHit()
    {
        _aimAtSeed = false;
        DOVirtual.Float(GetComponent<Camera>().orthographicSize, _defaultcameraSize, 2, (currentSize) => GetComponent<Camera>().orthographicSize = currentSize).SetTarget(transform);
        DOVirtual.Vector3(transform.position, _defaultPosition, 2, (currentPosition) => transform.position = currentPosition).SetTarget(transform);
    }
    private void OnDisable()
    {
        _seedFiredEvent.OnEventRaised -= OnSeedFired;
        _wallHitEvent.OnEventRaised -= onWallHit;
        _defaultcameraSize = GetComponent<Camera>().orthographicSize;
    }
    private void OnSeedFired()
    {
        _aimAtSeed = true;
        // Stops a zoom-out still running from the last wall hit, so it does not fight the zoom-in
        // and the follow.
        transform.DOKill();
        DOVirtual.Float(_defaultcameraSize, _zoomedInCameraSize, 1, (currentSize) => GetComponent<Camera>().orthographicSize = currentSize);
        _target = GameObject.FindWithTag("Seed").transform;
    }
    private void FixedUpdate()
    {
        if (_aimAtSeed && _target != null)
        {
            // The default position acts as an offset, so a camera at (0,0,-10) following a seed at
            // (3,2,0) aims for (3,2,-10) and keeps its depth.
            Vector3 to = _target.position + _defaultPosition;
            transform.position = Vector3.Lerp(transform.position, to, _smoothSpeedIn);
        }
    }
}
