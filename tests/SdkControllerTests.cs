using AlreNor.Services.DevTools.EventListener;
using UnityEngine;
using UnityHost;
using Xunit;

namespace Tests
{
	// Job 19: the channel ad SDK bridge (SDKController → ASCSDKInterface stand-in, whose ads are always ready).
	public class SdkControllerTests : GameSceneTest
	{
		[Fact]
		public void Job19SplashAtStartInterstitialAtTheEndAndVideosAnswerTheirCaller()
		{
			Assert.Equal(1, Tk.Logged("ASCSDK: splash shown"));
			StartRace();
			EventListenerCenter.Default.Trigger("victory", false);
			Assert.Equal(1, Tk.Logged("ASCSDK: interstitial shown"));

			int seen = 0, failed = 0;
			SDKController.instance.ShowVideo(() => seen++, () => failed++);
			Assert.Equal((1, 0), (seen, failed));
			Assert.Equal(1, Tk.Logged("ASCSDK: video shown"));
			ASCSDKInterface.Instance.OnVideoCallBack(CallBackStatus.FAILURE);
			Assert.Equal((1, 1), (seen, failed));
		}

		// The back key quits through the game's own exit (the SDK has none), once it is released.
		[Fact]
		public void TheBackKeyExitsWhenReleased()
		{
			bool exited = false;
			Host.PressKey(KeyCode.Escape);
			Host.Step();
			SDKController.instance.ExitGame(() => exited = true);
			Assert.False(exited);

			Host.ReleaseKey(KeyCode.Escape);
			Host.Step();
			SDKController.instance.ExitGame(() => exited = true);
			Assert.True(exited);
		}
	}
}
