using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Event channel asset carrying a bool to every listener subscribed to OnEventRaised.
/// </summary>
public class BoolEventChannelSO : ScriptableObject
{
    public UnityAction<bool> OnEventRaised;

    public void RaiseEvent(bool value)
    {
        if (OnEventRaised != null)
        {
            OnEventRaised.Invoke(value);
        }
    }
}
