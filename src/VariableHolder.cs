using UnityEngine;

/// <summary>
/// Persistent singleton holding the seeds left per type, the selected seed and the current level.
/// </summary>
public class VariableHolder : MonoBehaviour
{
    public static VariableHolder instance;

    [Header("Ammo")]
    public int BasicSeedCount;
    public int BouncySeedCount;
    public int MightySeedCount;
    public bool HasAmmo;

    [Header("Selection")]
    public SeedType SelectedSeedType;
    public GameObject CurrentlySelectedSeedType;

    [Header("Progress")]
    public int CurrentLevel;

    private void Awake()
    {
        MakeSingleton();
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
