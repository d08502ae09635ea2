using ElviRix.Features;
using Xunit;

namespace ElviRix.Tests
{
    public class SocialLoginTokenTests
    {
        [Fact]
        public void Token_stays_until_reset_and_reset_makes_a_new_one()
        {
            GameSession session = NorroNexGameManager.CreateSession("SOCIAL_SECRET");

            string first = session.SocialLoginToken;
            Assert.False(string.IsNullOrEmpty(first));
            Assert.Equal(first, session.SocialLoginToken);

            session.ResetSocialLoginToken();
            Assert.NotEqual(first, session.SocialLoginToken);
        }
    }
}
