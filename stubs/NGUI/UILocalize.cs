// Stand-in for the NGUI interface kit: UILocalize, which shows the localized text of a key in the
// label beside it and shows it again when the language table changes.
using System;
using UnityEngine;

public class UILocalize : MonoBehaviour
{
    public string key;

    /// <summary>
    /// Raised after the text has been set.
    /// </summary>
    public event Action OnLocalized;

    /// <summary>
    /// Sets the key and shows its text.
    /// </summary>
    public string LocalizationKey
    {
        get { return key; }
        set
        {
            key = value;
            OnLocalize();
        }
    }

    /// <summary>
    /// Puts the key's text in the label.
    /// </summary>
    public void OnLocalize()
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        UILabel label = GetComponent<UILabel>();
        if (label != null)
        {
            label.text = Localization.Get(key);
        }
        if (OnLocalized != null)
        {
            OnLocalized();
        }
    }

    protected void OnEnable()
    {
        Localization.onLocalize += OnLocalize;
        OnLocalize();
    }

    protected void OnDisable()
    {
        Localization.onLocalize -= OnLocalize;
    }
}
