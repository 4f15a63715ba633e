using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Event channel asset: raising it calls every listener subscribed to OnEventRaised.
/// </summary>
public class VoidEventChannelSO : ScriptableObject
{
    public UnityAction OnEventRaised;

    public void RaiseEvent()
    {
        if (OnEventRaised != null)
        {
            OnEventRaised.Invoke();
        }
    }
}
