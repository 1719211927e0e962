// Stand-in for the maker's licence-key client, which can't be had here. Like a licence server
// that refuses, it accepts and stores no key, so the program stays the free version.
namespace Ralvanex.Products.Fclkmcli
{
    public class AuthenticateKey
    {
        /// <summary>
        /// Checks a key without storing it; every key is refused.
        /// </summary>
        public void authenticateNotStore(string key, out bool isAuthenticate)
        {
            isAuthenticate = false;
        }

        /// <summary>
        /// Stores a key; nothing is stored.
        /// </summary>
        public bool Store(string key)
        {
            return false;
        }
    }
}
