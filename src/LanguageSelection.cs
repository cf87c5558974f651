/*
 * Fills the required popup list with the localization system's known languages and keeps the
 * active language in step with it. Awake fills the list, and Start hooks its change event so that
 * each pick sets the active language.
 */
using UnityEngine;

/// <summary>
/// Language selection screen.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Awake ()
	{
		mList = GetComponent<UIPopupList>();
		Refresh();
	}

	void Start ()
	{
		EventDelegate.Add(mList.onChange, delegate() {
			Localization.language = UIPopupList.current.value;
		});
	}

	/// <summary>
	/// Refresh the list's contents.
	/// </summary>

	public void Refresh ()
	{
		if (mList != null && Localization.knownLanguages != null)
		{
			mList.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);

			// This is set after the items are added, so the current language shows as the selected
			// entry.
			mList.value = Localization.language;
		}
	}
}
