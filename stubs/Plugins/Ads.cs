// Stand-in for the ads SDK (AdsProvider and its platform modules): an ad service's plain stand-in. Banners and
// interstitials are printed; a rewarded video must be cached first, then it plays (printed) and reports on a
// later frame that it was watched.
using System;
using UnityEngine;

namespace EZ
{
	public interface IAdsProvider
	{
		event Action<string> RewardedShown;
		event Action RewardedClose;
		void InitModule();
		void ShowBanner();
		void HideBanner();
		bool IsBannerHidden();
		void ShowInterstitial(string placement, bool flag);
		bool IsRewardedReady(string placement);
		void CacheRewarded();
		void ShowRewardedVideo(string placement, Action<bool> onDone);
	}

	// Placed in the scene by the host; hands every call on to the module chosen by the game.
	public class AdsProvider : MonoBehaviour
	{
		IAdsProvider m_Module;
		public void SetInstantiate(IAdsProvider module) { m_Module = module; }
		public event Action<string> RewardedShown { add => m_Module.RewardedShown += value; remove => m_Module.RewardedShown -= value; }
		public event Action RewardedClose { add => m_Module.RewardedClose += value; remove => m_Module.RewardedClose -= value; }
		public void InitModule() { m_Module.InitModule(); }
		public void ShowBanner() { m_Module?.ShowBanner(); }
		public void HideBanner() { m_Module?.HideBanner(); }
		public bool IsBannerHidden() => m_Module == null || m_Module.IsBannerHidden();
		public void ShowInterstitial(string placement, bool flag) { m_Module?.ShowInterstitial(placement, flag); }
		public bool IsRewardedReady(string placement) => m_Module != null && m_Module.IsRewardedReady(placement);
		public void CacheRewarded() { m_Module?.CacheRewarded(); }
		public void ShowRewardedVideo(string placement, Action<bool> onDone) { m_Module.ShowRewardedVideo(placement, onDone); }
	}

	// The stand-in ad service; the platform modules below are the same service.
	public class MockAdsProvider : MonoBehaviour, IAdsProvider
	{
		bool m_BannerHidden = true, m_Cached;
		public event Action<string> RewardedShown;
		public event Action RewardedClose;
		public void InitModule() { }
		public void ShowBanner() { m_BannerHidden = false; StandIn.Device.Show("ad", "banner shown"); }
		public void HideBanner() { m_BannerHidden = true; StandIn.Device.Show("ad", "banner hidden"); }
		public bool IsBannerHidden() => m_BannerHidden;
		public void ShowInterstitial(string placement, bool flag) { StandIn.Device.Show("ad", "interstitial " + placement); }
		public bool IsRewardedReady(string placement) => m_Cached;
		public void CacheRewarded() { StandIn.Player.NextFrame(() => m_Cached = true); }
		public void ShowRewardedVideo(string placement, Action<bool> onDone)
		{
			bool watched = m_Cached;
			m_Cached = false;
			if (watched)
			{
				StandIn.Device.Show("ad", "rewarded video " + placement);
				RewardedShown?.Invoke(placement);
			}
			StandIn.Player.NextFrame(() =>
			{
				if (watched) RewardedClose?.Invoke();
				onDone?.Invoke(watched);
			});
		}
	}

	public class IosAdsProvider : MockAdsProvider { }
	public class AndroidAdsProvider : MockAdsProvider { }
}
