// Stands in for the game's own server (command.php): an HTTP listener on 127.0.0.1 that answers the POSTed commands (form field "c") from what it was sent, kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
	public class Server : IDisposable
	{
		public class Settings
		{
			public double DurationMinutes { get; set; }
			public Dictionary<string, JsonElement> Challenge { get; set; }
			public List<Dictionary<string, JsonElement>> Rewards { get; set; }
		}

		private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		private HttpListener m_listener;
		private readonly object m_lock = new object();
		private Settings m_settings;
		private int m_nextPID = 1000;
		private int m_nextChallengeID = 1;
		private readonly Random m_random = new Random();
		// Every social ID, primary or alias, points at its account.
		private readonly Dictionary<string, Account> m_accounts = new Dictionary<string, Account>();
		private readonly List<FriendChallenge> m_challenges = new List<FriendChallenge>();
		// Challenges closed with the challenged friend's win, each claimable once.
		private readonly HashSet<int> m_wonChallenges = new HashSet<int>();
		private readonly List<GlobalChallenge> m_globalChallenges = new List<GlobalChallenge>();

		/// <summary>The command URL, http://127.0.0.1:PORT/command.php.</summary>
		public string Url { get; private set; }

		public static Settings LoadSettings(string path)
		{
			return JsonSerializer.Deserialize<Settings>(File.ReadAllText(path));
		}

		/// <summary>Listens on a free loopback port; the settings default to GameServer/GameServer.json beside the binaries.</summary>
		public Server(Settings settings = null)
		{
			m_settings = settings ?? LoadSettings(Path.Combine(AppContext.BaseDirectory, "GameServer", "GameServer.json"));
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			m_listener = new HttpListener();
			m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			m_listener.Start();
			Url = "http://127.0.0.1:" + port + "/command.php";
			new Thread(Listen) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public void Dispose()
		{
			m_listener.Close();
		}

		/// <summary>Ends the active global challenge now; the next request for it opens a new one.</summary>
		public void EndGlobalChallenge()
		{
			lock (m_lock)
			{
				ActiveGlobalChallenge().End = DateTime.UtcNow;
			}
		}

		private void Listen()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = m_listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				object reply;
				try
				{
					lock (m_lock)
					{
						reply = Answer(ParseForm(body));
					}
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer: " + e.Message);
					reply = null;
				}
				context.Response.StatusCode = reply == null ? 400 : 200;
				byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply ?? Row("error", 1), s_json));
				context.Response.ContentType = "application/json";
				try
				{
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
				catch (Exception)
				{
				}
			}
		}

		private static Dictionary<string, string> ParseForm(string body)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&'))
			{
				if (pair.Length == 0)
					continue;
				int eq = pair.IndexOf('=');
				string key = Decode(eq < 0 ? pair : pair.Substring(0, eq));
				form[key] = eq < 0 ? string.Empty : Decode(pair.Substring(eq + 1));
			}
			return form;
		}

		private static string Decode(string text)
		{
			return Uri.UnescapeDataString(text.Replace('+', ' '));
		}

		private static Dictionary<string, object> Row(params object[] keysAndValues)
		{
			Dictionary<string, object> row = new Dictionary<string, object>();
			for (int i = 0; i < keysAndValues.Length; i += 2)
				row[(string)keysAndValues[i]] = keysAndValues[i + 1];
			return row;
		}

		private static string Field(Dictionary<string, string> form, string key)
		{
			string value;
			return form.TryGetValue(key, out value) ? value : string.Empty;
		}

		// The client writes floats in its own culture, so a decimal comma is accepted too.
		private static float Number(Dictionary<string, string> form, string key)
		{
			return float.Parse(Field(form, key).Replace(',', '.'), CultureInfo.InvariantCulture);
		}

		private static int Integer(Dictionary<string, string> form, string key)
		{
			return int.Parse(Field(form, key), CultureInfo.InvariantCulture);
		}

		private static string Stamp(DateTime time)
		{
			return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		private Account Find(string socialID)
		{
			Account account;
			return socialID != null && m_accounts.TryGetValue(socialID, out account) ? account : null;
		}

		private Account Create(string socialID)
		{
			Account account = new Account();
			account.PID = (m_nextPID++).ToString();
			account.SocialID = socialID;
			account.Token = m_random.Next(1, int.MaxValue);
			m_accounts[socialID] = account;
			return account;
		}

		private object Answer(Dictionary<string, string> form)
		{
			string command = Field(form, "c");
			switch (command)
			{
				case "checkversion":
					return new object[] { Row("ClientVersion", 1) };
				case "checkids3":
					return CheckIDs(Field(form, "l").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
				case "login":
					return Login(Field(form, "m"));
				case "checkpurchase":
					return Row("result", 0);
				case "getactiveglobalchallengedata":
					return GlobalChallengeRows(ActiveGlobalChallenge());
				case "getactiveglobalchallengeendtime":
					return Row("result", Stamp(ActiveGlobalChallenge().End));
				case "getpreviousglobalchallengedata":
					ActiveGlobalChallenge();
					return Row("ChallengeID", m_globalChallenges.Count > 1 ? m_globalChallenges[m_globalChallenges.Count - 2].ChallengeID : 0);
			}
			Account player = Find(Field(form, "m"));
			if (player == null)
				return null;
			return AnswerPlayer(command, player, form);
		}

		private object AnswerPlayer(string command, Account player, Dictionary<string, string> form)
		{
			Dictionary<string, object> done = Row("result", 1);
			switch (command)
			{
				case "linkaccount":
					if (Find(Field(form, "nid")) == null)
					{
						player.Aliases.Add(Field(form, "nid"));
						m_accounts[Field(form, "nid")] = player;
					}
					return done;
				case "getfriends":
				case "updatefriendprogress":
				case "updatewinloss":
					return Row("friends", FriendRows(player), "friendMoreInfo", FriendInfoRows(player));
				case "addfriends":
				case "hidefriends":
					foreach (string friend in Field(form, "f").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
					{
						if (command == "hidefriends" || !player.Friends.ContainsKey(friend))
							player.Friends[friend] = command == "hidefriends";
					}
					return done;
				case "reset":
					player.Reset();
					return done;
				case "save":
					player.Inventory = Field(form, "in");
					return done;
				case "settutorials":
					player.Tutorials = Field(form, "t");
					return done;
				case "setachievements":
					player.Achievements = Field(form, "a");
					return done;
				case "setcampaignlevel":
					player.CampaignLevel = Integer(form, "cl");
					return done;
				case "setgear":
					player.Gear = Integer(form, "gr");
					return done;
				case "getinventory":
					Account owner = Find(Field(form, "fsid"));
					return Row("Inventory", owner != null ? owner.Inventory : string.Empty);
				case "score":
					if (form.ContainsKey("cid"))
						ChallengeResult(player, Integer(form, "cid"), Number(form, "ti"));
					else
						Score(player, Integer(form, "tid"), Number(form, "ti"), Number(form, "sc"), Integer(form, "st"), Field(form, "g"));
					return done;
				case "leaderboard":
					return Leaderboard(player, Integer(form, "tid"));
				case "getghost":
					Account ghostOwner = form.ContainsKey("fsid") ? Find(Field(form, "fsid")) : player;
					TrackScore best;
					string ghost = ghostOwner != null && ghostOwner.Scores.TryGetValue(Integer(form, "tid"), out best) ? best.Ghost : string.Empty;
					return Row("Ghost", ghost, "TrackID", Integer(form, "tid"));
				case "challenge":
					FriendChallenge challenge = new FriendChallenge();
					challenge.ChallengeID = m_nextChallengeID++;
					challenge.Challenger = player.SocialID;
					challenge.Challengee = Field(form, "fsid");
					challenge.Details = Field(form, "cd");
					challenge.Time = Number(form, "sc");
					challenge.Gear = Integer(form, "gr");
					challenge.MatchGear = Integer(form, "mg");
					challenge.Ghost = Field(form, "g");
					m_challenges.Add(challenge);
					return Row("ChallengeID", challenge.ChallengeID);
				case "getchallenges":
					return ChallengeRows(player);
				case "claimchallengereward":
					return m_wonChallenges.Remove(Integer(form, "cid")) ? done : null;
				case "acceptchallenge":
				case "setchallengedetails":
				case "rejectchallenge":
				case "withdrawchallenge":
				case "clearchallenges":
					FriendChallenge found = m_challenges.Find(c => c.ChallengeID == Integer(form, "cid"));
					if (found == null)
						return done;
					if (command == "acceptchallenge")
						found.Accepted = true;
					else if (command == "setchallengedetails")
						found.Details = Field(form, "cd");
					else
						m_challenges.Remove(found);
					return done;
				case "globalchallengescore":
					return ReportGlobalScore(player, Integer(form, "cid"), Number(form, "ti"), Field(form, "nm"), Field(form, "g"));
				case "globalchallengeleaderboard":
					return GlobalLeaderboard(player, Integer(form, "cid"), Integer(form, "sid"), Integer(form, "nrw"), Field(form, "ftr") == "1", Field(form, "gst") == "1");
				case "getglobalchallengedatabyid":
					GlobalChallenge byID = m_globalChallenges.Find(g => g.ChallengeID == Integer(form, "cid"));
					return byID != null ? GlobalChallengeRows(byID) : new object[0];
				case "getglobalchallengeplayerresult":
					return PlayerResult(player, Integer(form, "cid"), Field(form, "rqg") == "1");
			}
			return null;
		}

		private object CheckIDs(string[] ids)
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			List<object> accounts = new List<object>();
			// A player seen for the first time gets an account under the first ID sent.
			if (ids.Length > 0 && !ids.Any(id => Find(id) != null))
				Create(ids[0]);
			foreach (string id in ids)
			{
				Account account = Find(id);
				if (account == null || reply.ContainsKey(account.SocialID))
					continue;
				accounts.Add(Row("SocialID", account.SocialID));
				reply[account.SocialID] = account.Aliases.Select(alias => (object)Row("Alias", alias)).ToArray();
			}
			reply["accounts"] = accounts;
			return reply;
		}

		private object Login(string socialID)
		{
			Account account = Find(socialID) ?? Create(socialID);
			Dictionary<string, object> user = Row("PID", account.PID, "Shard", account.Shard, "SocialID", socialID,
				"Inventory", account.Inventory, "Tutorials", account.Tutorials, "Achievements", account.Achievements);
			List<object> scores = new List<object>();
			foreach (KeyValuePair<int, TrackScore> pair in account.Scores)
				scores.Add(Row("TrackID", pair.Key, "Time", pair.Value.Time, "Score", pair.Value.Score, "Stars", pair.Value.Stars));
			return Row("token", account.Token, "user", new object[] { user }, "friends", FriendRows(account),
				"challenges", ChallengeRows(account), "scores", scores, "friendMoreInfo", FriendInfoRows(account));
		}

		// Friends that play the game: IDs sent with addfriends that have an account here.
		private List<object> FriendRows(Account player)
		{
			List<object> rows = new List<object>();
			foreach (KeyValuePair<string, bool> friend in player.Friends)
			{
				if (Find(friend.Key) == null)
					continue;
				int[] winLoss = WinLoss(player, friend.Key);
				rows.Add(Row("FriendSocialID", friend.Key, "Wins", winLoss[0].ToString(), "Losses", winLoss[1].ToString(),
					"MatchCount", (winLoss[0] + winLoss[1]).ToString(), "RecentMatches", 0, "Hidden", friend.Value ? "1" : "0"));
			}
			return rows;
		}

		private List<object> FriendInfoRows(Account player)
		{
			List<object> rows = new List<object>();
			foreach (string friend in player.Friends.Keys)
			{
				Account account = Find(friend);
				if (account != null)
					rows.Add(Row("SocialID", friend, "Gear", account.Gear, "CampaignLevel", account.CampaignLevel));
			}
			return rows;
		}

		private void Score(Account player, int trackID, float time, float skill, int stars, string ghost)
		{
			TrackScore best;
			if (!player.Scores.TryGetValue(trackID, out best))
				player.Scores[trackID] = best = new TrackScore();
			if (time <= best.Time && ghost.Length > 0)
				best.Ghost = ghost;
			best.Time = Math.Min(best.Time, time);
			best.Score = Math.Max(best.Score, skill);
			best.Stars = Math.Max(best.Stars, stars);
		}

		private List<object> Leaderboard(Account player, int trackID)
		{
			List<object> rows = new List<object>();
			foreach (KeyValuePair<string, bool> friend in player.Friends)
			{
				Account account = Find(friend.Key);
				TrackScore best;
				if (!friend.Value && account != null && account.Scores.TryGetValue(trackID, out best))
					rows.Add(Row("SocialID", friend.Key, "Time", best.Time));
			}
			return rows;
		}

		// The challenged friend's result closes the challenge: the lower time wins, a tie goes to the challenger.
		private void ChallengeResult(Account player, int challengeID, float time)
		{
			FriendChallenge challenge = m_challenges.Find(c => c.ChallengeID == challengeID);
			Account challenger = challenge != null ? Find(challenge.Challenger) : null;
			if (challenger == null || Find(challenge.Challengee) != player)
				return;
			bool won = time < challenge.Time;
			WinLoss(player, challenge.Challenger)[won ? 0 : 1]++;
			WinLoss(challenger, challenge.Challengee)[won ? 1 : 0]++;
			m_challenges.Remove(challenge);
			if (won)
				m_wonChallenges.Add(challengeID);
		}

		private static int[] WinLoss(Account player, string friend)
		{
			int[] winLoss;
			if (!player.WinLoss.TryGetValue(friend, out winLoss))
				player.WinLoss[friend] = winLoss = new int[2];
			return winLoss;
		}

		private List<object> ChallengeRows(Account player)
		{
			List<object> rows = new List<object>();
			foreach (FriendChallenge challenge in m_challenges)
			{
				bool sent = Find(challenge.Challenger) == player;
				if (!sent && Find(challenge.Challengee) != player)
					continue;
				string status = sent ? "Open" : challenge.Accepted ? "Accepted" : "Pending";
				rows.Add(Row("ChallengeID", challenge.ChallengeID, "Status", status,
					"OtherSocialID", sent ? challenge.Challengee : challenge.Challenger, "Details", challenge.Details,
					"Time", challenge.Time, "Gear", challenge.Gear, "MatchGear", challenge.MatchGear, "Ghost", challenge.Ghost));
			}
			return rows;
		}

		// There is always an active global challenge: when one ends, the next opens with the same settings.
		private GlobalChallenge ActiveGlobalChallenge()
		{
			GlobalChallenge last = m_globalChallenges.Count > 0 ? m_globalChallenges[m_globalChallenges.Count - 1] : null;
			if (last != null && last.End > DateTime.UtcNow)
				return last;
			GlobalChallenge next = new GlobalChallenge();
			next.ChallengeID = last != null ? last.ChallengeID + 1 : 1;
			next.Start = DateTime.UtcNow;
			next.End = next.Start.AddMinutes(m_settings.DurationMinutes);
			next.Row = m_settings.Challenge.ToDictionary(pair => pair.Key, pair => (object)pair.Value);
			next.Rewards = m_settings.Rewards.Select(tier => tier.ToDictionary(pair => pair.Key, pair => (object)pair.Value)).ToList();
			m_globalChallenges.Add(next);
			return next;
		}

		private static List<object> GlobalChallengeRows(GlobalChallenge challenge)
		{
			Dictionary<string, object> row = new Dictionary<string, object>(challenge.Row);
			row["ChallengeID"] = challenge.ChallengeID;
			row["StartTime"] = Stamp(challenge.Start);
			row["EndTime"] = Stamp(challenge.End);
			List<object> rows = new List<object> { row };
			rows.AddRange(challenge.Rewards);
			return rows;
		}

		private object ReportGlobalScore(Account player, int challengeID, float time, string name, string ghost)
		{
			GlobalChallenge challenge = m_globalChallenges.Find(g => g.ChallengeID == challengeID);
			if (challenge == null || challenge.End <= DateTime.UtcNow)
				return null;
			GlobalScore score;
			if (!challenge.Scores.TryGetValue(player.PID, out score) || time < score.Time)
			{
				score = new GlobalScore();
				score.PID = player.PID;
				score.Name = name;
				score.Time = time;
				score.Ghost = ghost;
				score.Updated = DateTime.UtcNow;
				challenge.Scores[player.PID] = score;
			}
			return Row("result", 1);
		}

		private static List<GlobalScore> Ranking(GlobalChallenge challenge)
		{
			return challenge.Scores.Values.OrderBy(s => s.Time).ThenBy(s => s.Updated).ToList();
		}

		private static Dictionary<string, object> GlobalRow(GlobalScore score, int position, bool withGhost)
		{
			Dictionary<string, object> row = Row("PID", score.PID, "Time", score.Time, "Name", score.Name, "Position", position,
				"TimeUpdated", Stamp(score.Updated));
			if (withGhost)
				row["Ghost"] = score.Ghost;
			return row;
		}

		private object GlobalLeaderboard(Account player, int challengeID, int start, int rows, bool friendsOnly, bool withGhosts)
		{
			GlobalChallenge challenge = m_globalChallenges.Find(g => g.ChallengeID == challengeID);
			List<object> board = new List<object>();
			if (challenge == null)
				return board;
			List<GlobalScore> ranking = Ranking(challenge);
			for (int i = 0; i < ranking.Count; i++)
			{
				Account account = m_accounts.Values.First(a => a.PID == ranking[i].PID);
				if (!friendsOnly || account == player || player.Friends.ContainsKey(account.SocialID))
					board.Add(GlobalRow(ranking[i], i + 1, withGhosts));
			}
			return board.Skip(start).Take(rows).ToList();
		}

		private object PlayerResult(Account player, int challengeID, bool withGhost)
		{
			GlobalChallenge challenge = m_globalChallenges.Find(g => g.ChallengeID == challengeID);
			List<object> result = new List<object>();
			if (challenge != null && challenge.Scores.ContainsKey(player.PID))
			{
				List<GlobalScore> ranking = Ranking(challenge);
				int index = ranking.FindIndex(s => s.PID == player.PID);
				result.Add(GlobalRow(ranking[index], index + 1, withGhost));
			}
			return result;
		}
	}
}
