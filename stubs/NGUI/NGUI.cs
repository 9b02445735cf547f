// Stand-in for NGUI (the UI library): the widgets, buttons, grid, scroll view, spring and
// localization members the game's scripts call. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    float m_alpha = 1f;
    public float alpha { get { return m_alpha; } set { m_alpha = Mathf.Clamp01(value); } }
    public int depth { get; set; }
    public Color color { get; set; } = Color.white;
}

public class UILabel : UIWidget
{
    public string text { get; set; } = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName { get; set; } = string.Empty;
}

public class UIButton : MonoBehaviour
{
    public GameObject tweenTarget;
    public Color defaultColor = Color.white;
    public Color pressed;
    public Color disabledColor;
    public float duration = 0.2f;
    public bool isEnabled { get; set; } = true;
}

/// <summary>A click (the OnClick message) sends functionName, with this button's object, to target.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        (target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public bool repositionNow;
}

public class UIScrollView : MonoBehaviour { }

public class UISlider : MonoBehaviour
{
    public float sliderValue { get; set; } = 1f;
    public float value { get { return sliderValue; } set { sliderValue = value; } }
}

public class UILocalize : MonoBehaviour
{
    public string key;
}

/// <summary>Moves its object's local position towards a target on real time, as a spring.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, 1f - (float)Math.Exp(-strength * Time.unscaledDeltaTime));
        if ((after - target).magnitude < 0.01f) { after = target; enabled = false; }
        transform.localPosition = after;
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
}

/// <summary>The game's strings, read from the "Localization" text file in Resources: one KEY,text a line.</summary>
public static class Localization
{
    static Dictionary<string, string> s_strings;

    public static string Get(string key)
    {
        if (s_strings == null)
        {
            s_strings = new Dictionary<string, string>();
            TextAsset data = Resources.Load<TextAsset>("Localization");
            if (data != null)
                foreach (string line in data.text.Split('\n'))
                {
                    int comma = line.IndexOf(',');
                    if (comma > 0) s_strings[line.Substring(0, comma).Trim()] = line.Substring(comma + 1).TrimEnd('\r');
                }
        }
        string value;
        return key != null && s_strings.TryGetValue(key, out value) ? value : key;
    }
}
