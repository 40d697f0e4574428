// Small working replacement for the SimpleHealthBar plug-in (a UI bar). Not the plug-in's code:
// written from the game's calls. The bar sets its Image's fillAmount to current / max, at once or,
// with smoothFill, easing there over a few frames. Bars register under their object's name for the
// static UpdateBar(barName, current, max).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimpleHealthBar : MonoBehaviour
{
    static readonly Dictionary<string, SimpleHealthBar> bars = new Dictionary<string, SimpleHealthBar>();

    public bool smoothFill = true;
    Image barImage;
    float targetFill = 1f;

    void Awake()
    {
        barImage = GetComponent<Image>();
        bars[gameObject.name] = this;
    }

    void OnDestroy()
    {
        if (bars.TryGetValue(gameObject.name, out SimpleHealthBar bar) && bar == this) bars.Remove(gameObject.name);
    }

    public static void UpdateBar(string barName, float currentValue, float maxValue)
    {
        if (bars.TryGetValue(barName, out SimpleHealthBar bar) && bar != null) bar.UpdateBar(currentValue, maxValue);
    }

    public void UpdateBar(float currentValue, float maxValue)
    {
        if (barImage == null) barImage = GetComponent<Image>();
        targetFill = maxValue <= 0 ? 0 : Mathf.Clamp01(currentValue / maxValue);
        if (!smoothFill) barImage.fillAmount = targetFill;
    }

    void Update()
    {
        if (smoothFill && barImage.fillAmount != targetFill)
            barImage.fillAmount = Mathf.Lerp(barImage.fillAmount, targetFill, Mathf.Abs(targetFill - barImage.fillAmount) < 0.001f ? 1f : Time.deltaTime * 10f);
    }
}
