/*
 * Checks request signing and action tokens. A signature made from a number equals one made from
 * its text, and it checks only against that same value and timestamp. An action token copied
 * through its JSON form keeps its token, id, data and date, while a new token gets a different
 * token value.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.Security;
using Xunit;

namespace Tests
{
	// Job 25: the signature of signed requests (Encryption) and action tokens.
	public class SecurityTests : GameTest
	{
		[Fact]
		public void ASignatureChecksOnlyForItsTextAndTimestamp()
		{
			double timestamp = DataCache.GetTimeStamp();
			string signature = Encryption.Encrypt(1200, timestamp);

			Assert.Equal(signature, Encryption.Encrypt("1200", timestamp));
			Assert.True(Encryption.CheckEncryption(1200, signature, timestamp));
			Assert.False(Encryption.CheckEncryption(1201, signature, timestamp));
			Assert.False(Encryption.CheckEncryption(1200, signature, timestamp + 1));
		}

		[Fact]
		public void AnActionTokenTravelsAsJSON()
		{
			var token = new ActionToken(ACTION_ID.DISPLAY_REWARDED.ToString(), new JSONObject { { "reward", 50 } });

			var copy = new ActionToken(JSON.Parse(token.ToJSON().ToString()).AsObject);

			Assert.Equal(token.action_token, copy.action_token);
			Assert.Equal("DISPLAY_REWARDED", copy.action_id);
			Assert.Equal(50, copy.data["reward"].AsInt);
			Assert.Equal(token.date, copy.date);
			Assert.NotEqual(token.action_token, new ActionToken("DISPLAY_REWARDED").action_token);
		}
	}
}
