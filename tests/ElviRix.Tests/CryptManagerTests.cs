using System;
using Xunit;

namespace ElviRix.Tests
{
    public class CryptManagerTests
    {
        [Fact]
        public void A_stored_password_decrypts_whole_whatever_its_salt()
        {
            // Each encryption adds a salt of random length. Where the stored bytes happen to end on
            // a 16-byte block, even a partial read gives them whole: one try may miss it, five hardly.
            for (int i = 0; i < 5; i++)
            {
                string password = "a password of more than 16 bytes";
                Assert.Equal(password, CryptManager.Decrypt(CryptManager.Encrypt(password)));
            }
        }
    }
}
