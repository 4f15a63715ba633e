/*
 * Copies one level's seed counts into the VariableHolder singleton and its coverage goal into
 * GameManager's fields; LoadData needs both instances to exist, and it sets HasAmmo to true
 * whatever the counts, even all zero.
 */
using UnityEngine;

/// <summary>
/// One level's seeds per type and the root coverage it asks for.
/// </summary>
public class LevelDataSO : ScriptableObject
{
    [Header("Seeds")]
    [SerializeField] int _basicSeedCount;
    [SerializeField] int _bouncySeedCount;
    [SerializeField] int _mightySeedCount;

    [Header("Root Coverage")]
    [SerializeField] float _rootCoveragePercentRequired;
    [SerializeField] float _rootCoverageMax;

    public void LoadData()
    {
        VariableHolder variableHolder = VariableHolder.instance;
        variableHolder.BasicSeedCount = _basicSeedCount;
        variableHolder.BouncySeedCount = _bouncySeedCount;
        variableHolder.MightySeedCount = _mightySeedCount;
        variableHolder.HasAmmo = true;

        GameManager.instance._rootCoveragePercentRequired = _rootCoveragePercentRequired;
        GameManager.instance._rootCoverageMax = _rootCoverageMax;
    }
}
