// Replacement for the bar asset's SimpleHealthBar: keeps the bar's fill, current over max.
using UnityEngine;

public class SimpleHealthBar : MonoBehaviour
{
    public float fill = 1f;

    public void UpdateBar(float currentValue, float maxValue) => fill = currentValue / maxValue;
}
