using System;
using Xunit;

namespace ElviRix.Tests
{
    public class CryptManagerTests
    {
        [Fact]
        public void A_stored_password_of_any_length_decrypts_whole()
        {
            for (int length = 1; length <= 40; length++)
            {
                string password = new string('p', length);
                Assert.Equal(password, CryptManager.Decrypt(CryptManager.Encrypt(password)));
            }
        }
    }
}
