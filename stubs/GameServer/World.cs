// Stands in for the game's server: the accounts (with the Facebook ids linked to them), towns, battle
// reports and mails it keeps in memory, and its answer to each message. Messages use the short keys of
// the game's key maps (GameApp.SetNewKeyCS / SetNewKeySC); keys without a short form travel under
// their own name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class World
    {
        /// <summary>
        /// The facilities of a new account's town, laid out as the game's own example town
        /// (GameWorld.test): facility id, FacilityTemplate id, row, column, state (1 Free), resources
        /// (type/amount, 3 gold, 4 meat). The template ids must be rows of the shipped
        /// FacilityTemplate.dat: 2 the palace, 466 the stairs (floor 0 needs one).
        /// </summary>
        public static readonly (int Id, int Template, int Row, int Column, int State, string Resources)[] StartingFacilities =
        {
            (1, 2, 3, 0, 1, "3/1000*4/1000"),
            (2, 466, 0, 0, 0, ""),
            (4, 466, 1, 4, 0, ""),
            (5, 466, 2, 0, 0, ""),
            (6, 466, 3, 4, 0, ""),
            (7, 107, 1, 1, 1, ""),
            (8, 23, 0, 1, 1, ""),
            (10, 44, 0, 3, 1, ""),
        };

        /// <summary>ERecordAction.CancelBuild: "code,template,facilityId" in a save's RecordAction.</summary>
        private const string CancelBuildAction = "5";

        /// <summary>ERecordAction.BEHAVIOUR_REFREASHSKILL: "code,heroTemplate,level", a passive skill re-roll paid for.</summary>
        private const string RefreshSkillAction = "24";

        /// <summary>
        /// The passive skills a re-roll draws from: template id and level, the rows of the shipped
        /// PassiveSkillTemplate.dat.
        /// </summary>
        private static readonly (int Id, int Level)[] PassiveSkills =
        {
            (11, 1), (12, 2), (13, 3), (14, 4),
            (21, 1), (22, 2), (23, 3), (24, 4),
        };

        private const string Region = "local";

        /// <summary>The game's own current client version (CommonSettings.ClientVer), served by default.</summary>
        public const string GameVersion = "0.150125.001";

        /// <summary>SC_VERDESC's ReturnCode for a client of another version: it must fetch NewClientUrl.</summary>
        private const int OtherVersion = 1;

        private readonly string mVersion;
        private readonly string mClientUrl;

        private class Account
        {
            public int Id;
            public string CheckString;
            public string FBUserId;
            public XTable Town = new XTable();
            public List<XTable> Mails = new List<XTable>();
            public Connection Online;
            public int SearchCount;
        }

        private readonly Dictionary<int, Account> mAccounts = new Dictionary<int, Account>();
        private readonly Dictionary<string, XTable> mReports = new Dictionary<string, XTable>();
        private readonly HashSet<string> mRevenged = new HashSet<string>();
        private int mLoginCount;
        private int mMailCount;
        private readonly Random mRandom = new Random();

        /// <param name="version">The client version served; another one is sent to clientUrl.</param>
        public World(string version, string clientUrl)
        {
            mVersion = version;
            mClientUrl = clientUrl;
        }

        private static int Now
        {
            get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        public void Handle(Connection connection, XTable message)
        {
            lock (this)
            {
                Account account;
                mAccounts.TryGetValue(connection.AccountId, out account);
                string protoName = message.String("cv");
                if (protoName == "CS_VERDESC")
                {
                    // The version served is accepted, another is sent for the new client; no data
                    // file needs an update.
                    bool isServed = message.String("VerDesc") == mVersion;
                    connection.Send(Reply("SC_VERDESC", "c", isServed ? 0 : OtherVersion, "NewClientUrl", isServed ? "" : mClientUrl,
                        "DConfig", "", "LConfig", "", "BasicAddress", ""));
                }
                else if (protoName == "CS_NEWACCOUNT")
                {
                    NewAccount(connection, message.String("a"));
                }
                else if (protoName == "CS_LOGIN" || protoName == "CS_RELOGIN")
                {
                    Login(connection, message, protoName == "CS_RELOGIN");
                }
                else if (protoName == "CS_FBLOGIN")
                {
                    FacebookLogin(connection, message.String("b"), message.Int("d"));
                }
                else if (account == null)
                {
                    // Everything below needs a login.
                }
                else if (protoName == "CS_TOWN")
                {
                    SaveTown(account, message);
                    RefreshSkills(connection, message);
                }
                else if (protoName == "CS_CHANGENAME")
                {
                    string name = message.String("NewName");
                    bool isUsed = mAccounts.Values.Any(other => other != account && other.Town.String("Q") == name);
                    if (!isUsed)
                        account.Town["Q"] = name;
                    connection.Send(Reply("SC_CHANGENAME", "h", isUsed ? 0 : 1));
                }
                else if (protoName == "CS_SEARCHENEMY" || protoName == "CS_CHALLENGE")
                {
                    // With no other town: ErrorCode -1 "no enemy" for a search, 1 "event over" for the
                    // castle event.
                    string replyName = "SC" + protoName.Substring(2);
                    Account enemy = NextEnemy(account);
                    connection.Send(enemy == null ? Reply(replyName, "cf", protoName == "CS_SEARCHENEMY" ? -1 : 1) : TownMessage(replyName, enemy));
                }
                else if (protoName == "CS_REVENGE")
                {
                    string replayId = message.String("Rid");
                    Account enemy;
                    // Fail 1: that battle was revenged already; 3: no such enemy.
                    if (mRevenged.Contains(replayId))
                        connection.Send(Reply("SC_REVENGE", "cg", 1));
                    else if (!mAccounts.TryGetValue(message.Int("y"), out enemy))
                        connection.Send(Reply("SC_REVENGE", "cg", 3));
                    else
                    {
                        XTable town = TownMessage("SC_REVENGE", enemy);
                        town["by"] = replayId;
                        connection.Send(town);
                    }
                }
                else if (protoName == "CS_VISITFRIEND" || protoName == "CS_VISITSTRANGER")
                {
                    Account other;
                    if (mAccounts.TryGetValue(message.Int("y"), out other))
                        connection.Send(TownMessage("SC" + protoName.Substring(2), other));
                }
                else if (protoName == "CS_RANK")
                {
                    List<Account> ranked = mAccounts.Values.OrderByDescending(other => other.Town.Int("W")).ThenBy(other => other.Id).ToList();
                    string rankInfo = string.Join(";", ranked.Take(100).Select((other, i) => RankRow(i + 1, other)));
                    connection.Send(Reply("SC_RANK", "af", message.Int("af"), "ag", rankInfo, "ah", RankRow(ranked.IndexOf(account) + 1, account)));
                }
                else if (protoName == "CS_SAVEREPLAYPART")
                {
                    mReports[message.String("az")] = message;
                }
                else if (protoName == "CS_SAVEREPLAY")
                {
                    SaveReport(account, message);
                }
                else if (protoName == "CS_PAYCHECK")
                {
                    // A store's verification is not to be had here: every purchase is unpaid.
                    connection.Send(Reply("SC_PAYCHECK", "h", 0, "TradeInfo", message.String("TradeInfo"), "ProductId", message.Int("ProductId"), "Type", message.Int("Type")));
                }
                else if (protoName == "CS_SENDSYSTEMMAIL")
                {
                    SendSystemMail(message);
                }
                // Other messages (CS_BINDDEVICE, CS_PUSHCONTROL, CS_LEAVECASTLE, CS_RECEIVESYSTEMMAIL, the
                // Facebook friend messages) are not waited on by the game and change nothing kept here.
            }
        }

        public void Leave(Connection connection)
        {
            lock (this)
            {
                Account account;
                if (mAccounts.TryGetValue(connection.AccountId, out account) && account.Online == connection)
                    account.Online = null;
            }
        }

        private void NewAccount(Connection connection, string name)
        {
            int id = mAccounts.Count + 1;
            string nickName = "*" + (name.Length > 0 ? name : id.ToString());
            if (mAccounts.Values.Any(other => other.Town.String("Q") == nickName))
            {
                connection.Send(Reply("SC_NEWACCOUNT", "c", -1));
                return;
            }

            Account account = new Account();
            account.Id = id;
            account.CheckString = Guid.NewGuid().ToString("N");
            // The example town's figures: level 1, experience 50, castle level 1, 100 crystals, 6 hearts.
            account.Town["X"] = id;
            account.Town["Q"] = nickName;
            account.Town["o"] = 1;
            account.Town["r"] = 50;
            account.Town["P"] = 1;
            account.Town["R"] = 100;
            account.Town["U"] = 6;
            account.Town["V"] = 0;
            account.Town["W"] = 0;
            account.Town["S"] = "";
            account.Town["T"] = "";
            account.Town["O"] = string.Join("+", StartingFacilities.Select(f => FacilityRecord(f.Id, f.Template, f.Row, f.Column, f.State, f.Resources)));
            mAccounts[id] = account;
            connection.Send(Reply("SC_NEWACCOUNT", "c", 0, "d", id, "e", account.CheckString, "RegionName", Region));
        }

        private void Login(Connection connection, XTable message, bool isRelogin)
        {
            Account account;
            bool isKnown = mAccounts.TryGetValue(message.Int("d"), out account) && account.CheckString == message.String("e");
            if (isRelogin && !isKnown)
            {
                connection.Send(Reply("SC_RELOGIN"));
                return;
            }
            if (!isRelogin)
            {
                // -3: the account or its check string is wrong; the client then starts a new account.
                connection.Send(Reply("SC_LOGIN", "c", isKnown ? 0 : -3, "g", Now, "RegionName", Region, "LoginId", ++mLoginCount));
                if (!isKnown)
                    return;
                connection.Send(TownMessage("SC_TOWN", account));
            }
            connection.AccountId = account.Id;
            account.Online = connection;
            foreach (XTable mail in account.Mails)
                connection.Send(mail);
            account.Mails.Clear();
        }

        /// <summary>
        /// SC_FBLOGIN's Result as GameApp.OnSC_FBLogin reads it: 2 no Facebook id (the client signs
        /// out); 6 no account yet (it asks again once it has one); 1 the id is linked to this account
        /// now; 5 it was already; 4 it is another account's, sent along for the player to take.
        /// </summary>
        private void FacebookLogin(Connection connection, string fbUserId, int accountId)
        {
            Account account;
            Account linked = mAccounts.Values.FirstOrDefault(other => other.FBUserId == fbUserId);
            if (fbUserId.Length == 0)
                connection.Send(Reply("SC_FBLOGIN", "h", 2));
            else if (!mAccounts.TryGetValue(accountId, out account))
                connection.Send(Reply("SC_FBLOGIN", "h", 6));
            else if (linked == null)
            {
                account.FBUserId = fbUserId;
                connection.Send(Reply("SC_FBLOGIN", "h", 1));
            }
            else if (linked == account)
                connection.Send(Reply("SC_FBLOGIN", "h", 5));
            else
                connection.Send(Reply("SC_FBLOGIN", "h", 4, "d", linked.Id, "e", linked.CheckString, "RegionName", Region));
        }

        private void SaveTown(Account account, XTable message)
        {
            foreach (KeyValuePair<object, object> node in message.Nodes)
            {
                string key = node.Key.ToString();
                if (key == "O")
                    account.Town["O"] = MergeFacilities(account.Town.String("O"), node.Value.ToString());
                else if (key != "cv" && key != "ac" && key != "ad")
                    account.Town[key] = node.Value;
            }
            // A cancelled building is gone from the town, but partial saves tell only in RecordAction.
            foreach (string action in message.String("ac").Split(';'))
            {
                string[] args = action.Split(',');
                if (args[0] == CancelBuildAction && args.Length > 2)
                    account.Town["O"] = string.Join("+", Records(account.Town.String("O")).Where(record => FacilityId(record) != args[2]));
            }
        }

        /// <summary>
        /// Each passive skill re-roll in a save's RecordAction is answered with SC_REFRESHSKILL: one of
        /// the skills of the level paid for, drawn at random, for the hero to learn.
        /// </summary>
        private void RefreshSkills(Connection connection, XTable message)
        {
            foreach (string action in message.String("ac").Split(';'))
            {
                string[] args = action.Split(',');
                if (args[0] != RefreshSkillAction || args.Length < 3)
                    continue;
                int[] skills = PassiveSkills.Where(skill => skill.Level.ToString() == args[2]).Select(skill => skill.Id).ToArray();
                if (skills.Length > 0)
                    connection.Send(Reply("SC_REFRESHSKILL", "templateId", skills[mRandom.Next(skills.Length)]));
            }
        }

        private void SaveReport(Account attacker, XTable message)
        {
            string replayId = message.String("az");
            mReports[replayId] = message;
            if (message.String("by").Length > 0)
                mRevenged.Add(message.String("by"));

            Account defender;
            if (!mAccounts.TryGetValue(message.Int("bi"), out defender))
                return;
            XTable mail = Reply("SC_DEFENSEMAIL", "y", ++mMailCount, "be", message.Int("be"),
                "as", message.Int("bf"), "at", message.String("bg"), "au", message.Int("bh"),
                "av", message.Int("br"), "aw", message.Int("bz"), "ay", message.Int("bq"),
                "am", message.Int("bn"), "an", message.Int("bo"), "az", replayId, "ba", 1,
                "E", message.String("bu"), "bb", attacker.Town.Int("o"), "ax", message.Int("bt"));
            if (defender.Online != null)
                defender.Online.Send(mail);
            else
                defender.Mails.Add(mail);
        }

        /// <summary>
        /// The admin form's mail goes out as SC_MAIL with the form's sender, text and amounts: SendType 0
        /// to the connected accounts whose ids Receivers lists (comma-separated), 1 and 2 to every
        /// connected account.
        /// </summary>
        private void SendSystemMail(XTable message)
        {
            XTable mail = Reply("SC_MAIL", "y", ++mMailCount, "aq", Now);
            foreach (string key in new[] { "ar", "ak", "al", "am", "an", "ao", "ap" })
                mail[key] = message[key];
            string[] receivers = message.String("aj").Split(',');
            foreach (Account account in mAccounts.Values.Where(other => other.Online != null && (message.Int("ai") != 0 || receivers.Contains(other.Id.ToString()))))
                account.Online.Send(mail);
        }

        /// <summary>The other stored towns in turn, so that "next" brings another one; null when alone.</summary>
        private Account NextEnemy(Account account)
        {
            List<Account> others = mAccounts.Values.Where(other => other != account).ToList();
            if (others.Count == 0)
                return null;
            return others[account.SearchCount++ % others.Count];
        }

        private static XTable TownMessage(string protoName, Account account)
        {
            XTable message = new XTable();
            foreach (KeyValuePair<object, object> node in account.Town.Nodes)
                message[node.Key] = node.Value;
            message["cv"] = protoName;
            return message;
        }

        /// <summary>rank,playerId,level,medal,region,name</summary>
        private static string RankRow(int rank, Account account)
        {
            return string.Join(",", rank, account.Id, account.Town.Int("o"), account.Town.Int("W"), Region, account.Town.String("Q"));
        }

        private static XTable Reply(string protoName, params object[] keysAndValues)
        {
            XTable message = new XTable();
            message["cv"] = protoName;
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
                message[keysAndValues[i]] = keysAndValues[i + 1];
            return message;
        }

        /// <summary>
        /// One facility as Town.FacilityStringToList reads it: 17 fields joined by '~' (instance id, id,
        /// template, row, column, upgrade start, resources, troops, state, hero, training, researches,
        /// points, point start, produce start, accelerate start, research in progress).
        /// </summary>
        private static string FacilityRecord(int id, int template, int row, int column, int state, string resources)
        {
            return string.Join("~", 0, id, template, row, column, 0, resources, "", state, 0, "", "", 0, 0, 0, 0, "");
        }

        private static IEnumerable<string> Records(string facilities)
        {
            return facilities.Length == 0 ? new string[0] : facilities.Split('+');
        }

        private static string FacilityId(string record)
        {
            return record.Split('~')[1];
        }

        /// <summary>A save carries only the facilities that changed: each replaces the stored one with its id.</summary>
        private static string MergeFacilities(string stored, string changed)
        {
            List<string> records = Records(stored).ToList();
            foreach (string record in Records(changed))
            {
                int index = records.FindIndex(old => FacilityId(old) == FacilityId(record));
                if (index >= 0)
                    records[index] = record;
                else
                    records.Add(record);
            }
            return string.Join("+", records);
        }
    }
}
