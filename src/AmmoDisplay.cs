/*
 * Keeps three on-screen seed counts in step with the shared VariableHolder counts, and switches
 * the selected seed type. When the seed-fired channel raises, the count for the selected type
 * drops by one and its text is rewritten. Once all three counts are at or below zero, HasAmmo is
 * cleared and the out-of-ammo channel raises. The button handlers write the chosen prefab, type
 * and starting seed energy. They announce the type change only while no seed is in flight, which
 * is tracked from the flight-status channel.
 */
using UnityEngine;
using TMPro;

public class AmmoDisplay : MonoBehaviour
{
    private VariableHolder _variableHolder;

    private bool _seedinFlight;
    [Header("Text Fields")]
    [SerializeField] TextMeshProUGUI _basicSeedTextBox;
    [SerializeField] TextMeshProUGUI _bouncySeedTextBox;
    [SerializeField] TextMeshProUGUI _mightySeedTextBox;

    [Header("Seed Type Prefabs")]
    [SerializeField] private GameObject _basicSeed;
    [SerializeField] private GameObject _bouncySeed;
    [SerializeField] private GameObject _mightySeed;

    [Header("Listening To")]
    [SerializeField] VoidEventChannelSO _seedFiredEvent;
    [SerializeField] BoolEventChannelSO _seedFlightStatusChanged;

    [Header("Broadcasting On")]
    [SerializeField] VoidEventChannelSO _seedTypeChangedEvent;
    [SerializeField] VoidEventChannelSO _outOfAmmoEvent;

    private void OnEnable()
    {
        // VariableHolder.instance must already exist when this component enables, because every
        // count read below goes through it.
        _variableHolder = VariableHolder.instance;

        _seedFiredEvent.OnEventRaised += OnSeedFired;
        _seedFlightStatusChanged.OnEventRaised += OnSeedFlightStatusChange;

        UpdateAmmoDisplay();
    }
    private void UpdateAmmoDisplay()
    {
        _basicSeedTextBox.SetText($"Basic\n{_variableHolder.BasicSeedCount}");
        _bouncySeedTextBox.SetText($"Bouncy\n{_variableHolder.BouncySeedCount}");
        _mightySeedTextBox.SetText($"Mighty\n{_variableHolder.MightySeedCount}");
    }
    private void OnSeedFired()
    {
        switch (_variableHolder.SelectedSeedType)
        {
            case SeedType.Basic:
                _variableHolder.BasicSeedCount -= 1;
                _basicSeedTextBox.SetText($"Basic\n{_variableHolder.BasicSeedCount}");
                break;
            case SeedType.Bouncy:
                _variableHolder.BouncySeedCount -= 1;
                _bouncySeedTextBox.SetText($"Bouncy\n{_variableHolder.BouncySeedCount}");
                break;
            case SeedType.Mighty:
                _variableHolder.MightySeedCount -= 1;
                _mightySeedTextBox.SetText($"Mighty\n{_variableHolder.MightySeedCount}");
                break;
            default:
                break;
        }
        // This is checked after every shot, not only for the selected type, so firing the last
        // basic seed with bouncy and mighty already at 0 ends the ammo. The decrement has no
        // floor, so a count can go below zero.
        if (_variableHolder.BasicSeedCount <= 0 && _variableHolder.BouncySeedCount <= 0 && _variableHolder.MightySeedCount <= 0)
        {
            _variableHolder.HasAmmo = false;
            _outOfAmmoEvent.RaiseEvent();
        }
    }
    private void OnSeedFlightStatusChange(bool status)
    {
        _seedinFlight = status;
    }
    //Used in button events
    public void SetSeedTypeToNormal()
    {
        UpdateSeedType(_basicSeed, SeedType.Basic);
        GridPathFinder.instance.CurrentSeedEnergy = 250;
    }
    public void SetSeedTypeToBouncy()
    {
        UpdateSeedType(_bouncySeed, SeedType.Bouncy);
        GridPathFinder.instance.CurrentSeedEnergy = 250;
    }
    public void SetSeedTypeToMighty()
    {
        UpdateSeedType(_mightySeed, SeedType.Mighty);
        GridPathFinder.instance.CurrentSeedEnergy = 350;
    }
    private void UpdateSeedType(GameObject seedPrefab, SeedType seedType)
    {
        _variableHolder.CurrentlySelectedSeedType = seedPrefab;
        _variableHolder.SelectedSeedType = seedType;
        // A type picked mid-flight still updates VariableHolder, but no change event is raised for
        // it.
        if (!_seedinFlight)
        {
            _seedTypeChangedEvent.RaiseEvent();
        }
    }

    private void OnDisable()
    {
        _seedFiredEvent.OnEventRaised -= OnSeedFired;
        _seedFlightStatusChanged.OnEventRaised -= OnSeedFlightStatusChange;
    }
}
