/*
 * Checks that a signature made by GenerateRequestSignature for a body and seed validates as a
 * response signature, and that a changed body, a changed seed or a null signature does not.
 */
using Assets.Model.Base.Network.GameServer.Utils.Signature;
using Xunit;

namespace Assembly_CSharp.Tests.ModelCore
{
	public class SignatureTests
	{
		[Fact]
		public void ResponseSignedWithTheRequestSeedIsAcceptedAndAnyChangeIsNot()
		{
			const string seed = "User.Getpm42key";
			const string json = "{\"a\":1}";
			var sign = SignatureUtils.GenerateRequestSignature(json, seed);

			Assert.True(SignatureUtils.ValidateResponseSignature(json, seed, sign));
			// Upper-casing the signature still validates, so the comparison ignores letter case.
			Assert.True(SignatureUtils.ValidateResponseSignature(json, seed, sign.ToUpperInvariant()));
			Assert.False(SignatureUtils.ValidateResponseSignature("{\"a\":2}", seed, sign));
			Assert.False(SignatureUtils.ValidateResponseSignature(json, "other", sign));
			Assert.False(SignatureUtils.ValidateResponseSignature(json, seed, null));
			// A request with no data signs as an empty body.
			Assert.Equal(SignatureUtils.GenerateRequestSignature("", seed), SignatureUtils.GenerateRequestSignature(null, seed));
		}
	}
}
