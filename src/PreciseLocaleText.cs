using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple Script that pulls Locale data and displays them in Text GUI.
/// </summary>
public class PreciseLocaleText : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Runs once in Start, so the label shows the locale as read at startup and does not
        // refresh if the device settings change later.
        GetComponent<Text>().text = string.Format("LANGUAGE ID: {0} \nLANGUAGE: {1} \n REGION: {2} \n CURRENCY CODE: {3} \n CURRENCY SYMBOL: {4}", PreciseLocale.GetLanguageID(), PreciseLocale.GetLanguage(), PreciseLocale.GetRegion(), PreciseLocale.GetCurrencyCode(), PreciseLocale.GetCurrencySymbol());
	}
}
