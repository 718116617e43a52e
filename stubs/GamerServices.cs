// Stand-in for XNA 3.1's gamer services, a console's billing (marketplace, trial licence) and
// sign-in services, which are not rebuilt here. It opens no guide, sells nothing and always
// answers trial (unpaid); only a test's own call may switch IsTrialMode.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public class GamerPrivilegeException : System.Exception
    {
    }

    public static class Guide
    {
        public static bool IsVisible
        {
            get { return false; }
        }

        public static bool IsTrialMode { get; internal set; } = true;

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }
    }
}
