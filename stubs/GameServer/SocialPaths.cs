// Stand-in for the game server: linking a Google Play Games account (account/*.php, GameManager.cs and
// TitleManager.cs). The world records which social id belongs to which player (Player.SocialId, at most one
// player a social id); the seeded player is linked to SeedSocialId.

namespace GameServerStandIn
{
    public static class SocialPaths
    {
        public static void Register(GameServer s)
        {
            s.Map("account/check_account.php", f => CheckAccount(s.World, f));
            s.Map("account/copy_social_account.php", f => CopySocialAccount(s.World, f));
            s.Map("account/register_social_1.php", LoginPaths.Authed(s, 3, (p, f) => RegisterSocial(s.World, p, f)));
        }

        // 1` SOCIAL_ID` ID` PW → check_account_ok (linked to this player), COMPANY` exist_social_id (linked to
        // another player), empty_social (not linked; this player exists), no_userid (not linked, no such player).
        public static string CheckAccount(World w, string[] f)
        {
            Player owner = w.FindBySocialId(LoginPaths.Field(f, 1));
            Player local = w.FindById(LoginPaths.Field(f, 2));
            if (local != null && local.Password != LoginPaths.Field(f, 3))
            {
                return LoginPaths.Mismatch;
            }
            if (owner != null)
            {
                return owner == local ? "check_account_ok" : Reply.Join(owner.HasCompany ? owner.CompanyName : owner.Nickname, "exist_social_id");
            }
            return local != null ? "empty_social" : "no_userid";
        }

        // 1` SOCIAL_ID` ID` PW → OWNER_ID` copy_account_ok: the linked player's account moves to this device, which
        // keeps its password; no_social_account when the id is linked to no one.
        public static string CopySocialAccount(World w, string[] f)
        {
            Player owner = w.FindBySocialId(LoginPaths.Field(f, 1));
            if (owner == null)
            {
                return "no_social_account";
            }
            owner.Password = LoginPaths.Field(f, 3);
            return Reply.Join(owner.Id, "copy_account_ok");
        }

        // 1` SOCIAL_ID` MOVE` ID` PW → register_social_ok, already_registered (linked to this player already), or
        // other_account_registered (linked to another player, unless MOVE is 1: then the link moves here).
        public static string RegisterSocial(World w, Player local, string[] f)
        {
            string social = LoginPaths.Field(f, 1);
            Player owner = w.FindBySocialId(social);
            if (owner == local)
            {
                return "already_registered";
            }
            if (owner != null && LoginPaths.Field(f, 2) != "1")
            {
                return "other_account_registered";
            }
            if (owner != null)
            {
                owner.SocialId = "";
            }
            local.SocialId = social;
            return "register_social_ok";
        }
    }

    public partial class World
    {
        public const string SeedSocialId = "g1000000001";

        public Player FindBySocialId(string socialId)
        {
            return socialId.Length == 0 ? null : Players.Find(p => p.SocialId == socialId);
        }

        private void SeedSocial()
        {
            FindById(SeedId).SocialId = SeedSocialId;
        }
    }
}
