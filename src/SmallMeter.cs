/*
 * Shows a signed number on a row of separate text meshes, with slot 6 holding the sign. Every
 * assignment to meterValue rewrites the digits, switching to a red mantissa-and-exponent form once
 * the magnitude passes 99.998. Start and Reset both apply startValue.
 */
using UnityEngine;

public class SmallMeter : MonoBehaviour
{
    public TextMesh[] numbers;
    public float startValue = 1.0f;
    public int fontSize = 60;
    public int eFontSize = 40;
    public bool showSign = true;

    private float _meterValue;

    public float meterValue
    {
        get
        {
            return _meterValue;
        }
        set
        {
            _meterValue = value;
            if (meterValue < 0 && showSign)
            {
                numbers[6].text = "-";
            }
            else
            if (meterValue > 0 && showSign)
            {
                numbers[6].text = "+";
            }
            else
            {
                // Zero, or any value while showSign is off, clears the sign and zeroes the digit
                // slots before the branches below overwrite them.
                numbers[0].text = "0";
                numbers[1].text = "0";
                numbers[3].text = "0";
                numbers[4].text = "0";
                numbers[5].text = "0";
                numbers[6].text = string.Empty;

            }
            // Above this threshold, four-decimal formatting could round up to a three-digit
            // integer part, such as 99.9999 to 100.0000, which would not fit the six digit slots.
            if (Mathf.Abs(meterValue) > 99.998)
            {
                string valueText = string.Format("{0:00.000}", Mathf.Abs(meterValue));
                numbers[0].text = string.Empty + valueText[0];
                numbers[1].text = string.Empty + valueText[1];
                numbers[2].text = ".";
                numbers[3].text = string.Empty + valueText[2];
                numbers[4].fontSize = eFontSize;
                numbers[4].text = "E";
                numbers[4].GetComponent<Renderer>().material.color = Color.red;
                numbers[5].GetComponent<Renderer>().material.color = Color.red;

                float absoluteValue = Mathf.Abs(meterValue);
                string hundredsText = string.Empty + (absoluteValue - (absoluteValue % 100));

                // Exponent comes from the digit count of the value floored to hundreds, e.g. 12345
                // gives 12300, five digits, so 12.3E3.
                numbers[5].text = string.Empty + (hundredsText.Length - 2);
            }
            else
            {
                // Example: 3.14159 formats as 03.1416, and the loop skips the last character, so
                // slots 0 to 5 show 03.141.
                string valueText = string.Format("{0:00.0000}", Mathf.Abs(meterValue));
                numbers[4].GetComponent<Renderer>().material.color = Color.yellow;
                numbers[5].GetComponent<Renderer>().material.color = Color.yellow;
                // Restores the colours and font size that the exponent form changes.
                numbers[4].fontSize = fontSize;
                for (int i = 0; i < valueText.Length - 1; i++)
                {
                    numbers[i].text = string.Empty + valueText[i];
                }
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        meterValue = startValue;
    }
    void Reset()
    {
        meterValue = startValue;
    }
}
