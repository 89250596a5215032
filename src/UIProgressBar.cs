/*
 * Horizontal bar that maps a value in [0, MaxValue] to the width of the fill image and animates
 * changes. Awake takes the designed fill width as full scale, derives a speed so that an
 * empty-to-full sweep takes maxDuration, and sets the width to progSize, which is zero at first.
 * Setting Value clamps it, converts it to a width and restarts CoChangeValue when the width
 * changes; setValueNoTween jumps to the width at once.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using XUtils;
using System.Collections.Generic;

public class UIProgressBar : MonoBehaviour
{
    public Image imgFill;
    public float maxDuration = 0.7f;

    private RectTransform valueTransform;
    private Coroutine co;
    private float maxSize;
    private float maxValue_ = 1;
    private float changeSpeed;

    private float progValue;
    private float progSize;

    void Awake()
    {
        valueTransform = imgFill.rectTransform;
        maxSize = imgFill.rectTransform.sizeDelta.x;
        // Example: a width of 300 and 0.7 s give about 428.6 units per second, so no change takes
        // longer than 0.7 s.
        changeSpeed = maxSize / maxDuration;

        valueTransform.sizeDelta = new Vector2(progSize, valueTransform.sizeDelta.y);
    }

    public float MaxValue
    {
        get { return maxValue_; }
        set { maxValue_ = value; }
    }

    public float Value
    {
        get
        {
            return progValue;
        }
        set
        {
            float oldSize = progSize;
            progValue = Mathf.Clamp(value, 0, maxValue_);
            progSize = valueToSize(progValue);

            if (!Tools.FloatEqual(progSize, oldSize, 0.0001f))
            {
                if (co != null)
                {
                    StopCoroutine(co);
                }
                // On an inactive object no tween starts, and the displayed width stays as it was
                // until a later change.
                if (gameObject.activeInHierarchy)
                {
                    co = StartCoroutine(CoChangeValue());
                }
            }
        }
    }

    IEnumerator CoChangeValue()
    {
        float newSizeX = valueTransform.sizeDelta.x;

        while (!Tools.FloatEqual(newSizeX, progSize, 0.0001f))
        {
            // MoveTowards never overshoots, so the loop ends exactly at progSize.
            newSizeX = Mathf.MoveTowards(newSizeX, progSize, changeSpeed * Time.fixedDeltaTime);
            valueTransform.sizeDelta = new Vector2(newSizeX, valueTransform.sizeDelta.y);
            yield return new WaitForFixedUpdate();
        }
    }

    private float valueToSize(float value)
    {
        // Example: a width of 300, a MaxValue of 10 and a value of 4 give 120.
        return (maxSize * value) / maxValue_;
    }

    /// <summary>
    /// Sets the width at once, stopping a running tween, and with updateColor colours by fill
    /// ratio: above 0.5 green, above 0.3 orange, otherwise red.
    /// </summary>
    public void setValueNoTween(float value, bool updateColor = false)
    {
        progValue = Mathf.Clamp(value, 0, maxValue_);
        progSize = valueToSize(progValue);

        if (co != null)
        {
            StopCoroutine(co);
        }
        valueTransform.sizeDelta = new Vector2(progSize, valueTransform.sizeDelta.y);

        if (!updateColor)
        {
            return;
        }
        float progRatio = progValue / maxValue_;
        // The thresholds are strict: 3 of 10 gives 0.3, which is red, and 6 of 10 is green.
        if (progRatio > 0.5f)
        {
            imgFill.color = Color.green;
        }
        else if (progRatio > 0.3f)
        {
            imgFill.color = new Color(1f, 0.5f, 0, 1);
        }
        else
        {
            imgFill.color = Color.red;
        }
    }
}
