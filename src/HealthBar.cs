/*
 * Drives a UI fill image from a Health component: fill is current divided by max, so 30 of 100
 * gives 0.3.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    [SerializeField]
    private Image _hpValue;
    [SerializeField]
    private Health _health;

    private void Start()
    {
        // Sets the initial fill, since the listener only fires on later changes.
        OnChangeHealth(_health.Current);
        _health.OnHealthChanged.AddListener(OnChangeHealth);
    }

    private void OnChangeHealth(float newValue)
    {
        _hpValue.fillAmount = newValue / _health.Max;
    }
}
