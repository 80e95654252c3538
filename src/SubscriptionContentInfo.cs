/*
 * Fills one subscription plan's card with localized title, amount and price text once the store
 * can give product data for its plan. The card hides itself at start. It then polls the store
 * every 0.1 seconds after initialization until metadata exists, and becomes visible a frame later
 * with text that depends on the plan and on whether a free trial is on.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class SubscriptionContentInfo : MonoBehaviour
{
	[SerializeField]
	private MyIAPManager.BuyType type;

	[SerializeField]
	private Text _title;

	[SerializeField]
	private Text _text1;

	[SerializeField]
	private Text _text2;

	[SerializeField]
	private Text _description;

	private ProductMetadata _pm;

	private void Start()
	{
		gameObject.SetActive(false);
		_pm = MyIAPManager.GetProductMetadata(type);
		UpdateView();
	}

	private async void UpdateView()
	{
		// The first retry runs at once; later retries wait until the store is initialized and then
		// 0.1 seconds more.
		while (_pm == null)
		{
			_pm = MyIAPManager.GetProductMetadata(type);
			await new WaitUntil(() => MyIAPManager.Initialized);
			await Awaiters.Seconds(0.1f);
		}
		await Awaiters.NextFrame;
		// Checks for destruction, since the card may be destroyed during the waits.
		if (this != null)
		{
			gameObject.SetActive(true);
			switch (type)
			{
			case MyIAPManager.BuyType.Week:
			{
				_title.text = LocalizationManager.Instance.GetString(LocalizeKeys.most_popular);
				if (MyIAPManager.FreeTrialEnabled)
				{
					string text = LocalizationManager.Instance.GetString(LocalizeKeys.fr_trial1);
					_description.text = string.Format(LocalizationManager.Instance.GetString(LocalizeKeys.three_d_free_then), _pm.localizedPriceString);
					_text1.text = text;
					// With a trial, the trial label takes both text slots: it is enlarged and
					// moved up, and the second text is hidden.
					_text1.resizeTextMaxSize = 86;
					_text1.rectTransform.anchoredPosition = new Vector2(0f, 47f);
					_text2.gameObject.SetActive(false);
				}
				else
				{
					_text1.text = "1";
					_text2.text = LocalizationManager.Instance.GetString(LocalizeKeys.week);
					_description.text = string.Format(LocalizationManager.Instance.GetString(LocalizeKeys.per_week), _pm.localizedPriceString);
				}
				break;
			}
			case MyIAPManager.BuyType.Month:
				_title.text = LocalizationManager.Instance.GetString(LocalizeKeys.month_percent);
				_text1.text = "1";
				_text2.text = LocalizationManager.Instance.GetString(LocalizeKeys.one_month);
				_description.text = string.Format(LocalizationManager.Instance.GetString(LocalizeKeys.per_month), _pm.localizedPriceString);
				break;
			case MyIAPManager.BuyType.Year:
				_title.text = LocalizationManager.Instance.GetString(LocalizeKeys.year_percent);
				_text1.text = "12";
				_text2.text = LocalizationManager.Instance.GetString(LocalizeKeys.months);
				_description.text = string.Format(LocalizationManager.Instance.GetString(LocalizeKeys.per_year), _pm.localizedPriceString);
				break;
			default:
				// Only the week, month and year plans have a layout; any other plan type throws
				// here.
				throw new ArgumentOutOfRangeException();
			}
			_title.text = _title.text.ToUpper();
			_text1.text = _text1.text.ToUpper();
		}
	}
}
