/*
 * Wraps each server endpoint in a static coroutine. Each one builds a flat array of alternating
 * field names and string values and passes it, with the endpoint name and a caller-owned Request,
 * to ServerAPI.Post or ServerAPI.Get; the caller runs the coroutine and reads req.error, req.json
 * or req.output afterwards. Most calls add the user id and token from User.Current and a game_id
 * of 1. UpdateGameData walks games, stages and chapters and uploads each dirty chapter through
 * UpdateChapterData. LoginNormal and Register follow a successful reply with a Handshake before
 * calling User.Login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Globalization;

public class TorderioServerAPI : ServerAPI
{
	/// <summary>
	/// Uploads chapters one at a time, waiting for each request before starting the next, and skips
	/// chapters whose isDirty is false. A fresh Request per chapter lets each outcome decide that
	/// chapter's flag alone. With canFail false the inner call keeps retrying until it succeeds, so
	/// the loop does not move past a failing chapter.
	/// </summary>
	public static IEnumerator UpdateGameData(List<GameData> gamesData, bool canFail, float retryTime = 5f)
	{
		foreach (GameData gameData in gamesData)
		{
			foreach (StageData stageData in gameData.stages)
			{
				foreach (ChapterData chapterData in stageData.chapters)
				{
					if (chapterData.isDirty)
					{
						Request req = new Request();
						// The timestamp is sent in whole seconds with a fixed .000 fraction and a
						// literal Z; ChapterData.SetScore fills maxScoreTimestamp from
						// DateTime.Now.
						yield return ServerAPI.Instance.StartCoroutine(TorderioServerAPI.UpdateChapterData((int)chapterData.GameId, chapterData.StageId, chapterData.ChapterId, chapterData.Wins, chapterData.Loses, chapterData.ScoreRaw(), chapterData.maxScoreTimestamp.ToString("yyyy-MM-dd'T'HH:mm:ss.000'Z'"), chapterData.duration, chapterData.difficulty, chapterData.GamesTillWin, req, canFail, retryTime));
						bool ok = (req.error == RequestError.None);
						// A failed upload leaves the flag set, so a later call sends the chapter
						// again.
						chapterData.isDirty = !ok;
					}
				}
			}
		}
	}

	/// <summary>
	/// The Request is local, so callers cannot see the outcome, and nothing is retried.
	/// </summary>
	public static IEnumerator AddEvent(string event_name, int stage, int chpater, bool did_revive, int gems, double score, int board_type, string version, int difficulty, float duration, int games_till_win)
	{
		Request req = new Request();
		// Score and duration use the invariant culture, so the decimal separator is a dot on every
		// device locale; did_revive is sent as true or false in lower case.
		yield return ServerAPI.Instance.StartCoroutine(ServerAPI.Post("create_event", req, new string[]
		{
			"event_name", event_name,
			"user_id", User.Current.UserID,
			"token", User.Current.Token,
			"game_mode", ((int)GameModeManager.Mode).ToString(),
			"game_id", 1.ToString(),
			"stage", stage.ToString(),
			"chapter", chpater.ToString(),
			"did_revive", did_revive.ToString().ToLower(),
			"gem_amount", gems.ToString(),
			"score", score.ToString(CultureInfo.InvariantCulture),
			"board_type", board_type.ToString(),
			"version", version,
			"difficulty", difficulty.ToString(),
			"games_till_win", games_till_win.ToString(),
			"duration", duration.ToString(CultureInfo.InvariantCulture)
		}));
	}

	public static IEnumerator UpdateChapterData(int gameId, int stageId, int chapterId, int wins, int loses, double maxScore, string maxScoreTimestamp, double duration, float difficulty, int gamesTillWin, Request req, bool canFail, float retryTime = 5f)
	{
		yield return ServerAPI.Instance.StartCoroutine(ServerAPI.Post("update_chapter_data", req, new string[]
		{
			"user_id", User.Current.UserID,
			"token", User.Current.Token,
			"game_id", gameId.ToString(),
			"stage_id", stageId.ToString(),
			"chapter_id", chapterId.ToString(),
			"wins", wins.ToString(),
			"loses", loses.ToString(),
			"max_score", maxScore.ToString(CultureInfo.InvariantCulture),
			"max_score_timestamp", maxScoreTimestamp,
			"duration", duration.ToString(CultureInfo.InvariantCulture),
			"difficulty", difficulty.ToString(CultureInfo.InvariantCulture),
			"games_till_win", gamesTillWin.ToString()
		}));
		// When canFail is false, a failed post waits retryTime seconds and calls this method again
		// with the same arguments and the same req. Each attempt nests one more coroutine and this
		// continues until a post succeeds, so the caller sees only the last attempt's result.
		bool ok = (req.error == RequestError.None);
		if (!ok && !canFail)
		{
			yield return new WaitForSeconds(retryTime);
			yield return ServerAPI.Instance.StartCoroutine(UpdateChapterData(gameId, stageId, chapterId, wins, loses, maxScore, maxScoreTimestamp, duration, difficulty, gamesTillWin, req, canFail, retryTime));
		}
	}

	public static IEnumerator UpdateUser(string language, int gems, int difficulty, string last_device_code, Request req, bool canFailed, float retryTime = 5f)
	{
		yield return ServerAPI.Instance.StartCoroutine(ServerAPI.Post("update_stats", req, new string[]
		{
			"user_id", User.Current.UserID,
			"token", User.Current.Token,
			"language", language,
			"gems", gems.ToString(),
			"difficulty", difficulty.ToString(),
			"last_device_code", last_device_code,
			"game_id", 1.ToString()
		}));
		// Success needs more than a transport result: the reply must also hold an ok key whose
		// value is the string ok. Anything else counts as failure and, with canFailed false,
		// triggers the same wait-and-retry as UpdateChapterData.
		bool ok = req.error == RequestError.None && req.json.ContainsKey("ok") && req.json["ok"] as string == "ok";
		if (!ok && !canFailed)
		{
			yield return new WaitForSeconds(retryTime);
			yield return ServerAPI.Instance.StartCoroutine(UpdateUser(language, gems, difficulty, last_device_code, req, canFailed, retryTime));
		}
	}

	/// <summary>
	/// Like the other methods here that use return instead of yield return, this is not an
	/// iterator. The field array is built when the method is called, and the enumerator from
	/// ServerAPI.Get is handed back for the caller to run.
	/// </summary>
	public static IEnumerator CheckEmail(string email, Request req)
	{
		return ServerAPI.Get("check_email", req, new string[]
		{
			"email", email,
			"game_id", 1.ToString()
		});
	}

	public static IEnumerator CheckNickname(string nickname, Request req)
	{
		return ServerAPI.Get("check_nickname", req, new string[]
		{
			"nickname", nickname
		});
	}

	/// <summary>
	/// Signs in with nickname and password, then confirms the returned id and token through
	/// Handshake. Afterwards req.output is null only when both requests succeed and User.Login has
	/// run. Otherwise it holds the server's response_text or a localized message; if the login
	/// request itself errored, req.output is left untouched.
	/// </summary>
	public static IEnumerator LoginNormal(string nickname, string password, Request req)
	{
		yield return ServerAPI.Instance.StartCoroutine(ServerAPI.Post("login", req, new string[]
		{
			"nickname", nickname,
			"password", password,
			"last_device_code", ServerAPI.UDID,
			"game_id", 1.ToString()
		}));
		if (req.error == RequestError.None)
		{
			if (req.json["response_code"].ToString() == "200")
			{
				Dictionary<string, object> user = req.json["user"] as Dictionary<string, object>;
				// User.Login receives the login reply, not the handshake reply.
				Dictionary<string, object> json = req.json;
				Request secondReq = new Request();
				yield return ServerAPI.Instance.StartCoroutine(Handshake(user["id"].ToString(), user["token"].ToString(), secondReq));
				if (secondReq.error == RequestError.None && secondReq.json["response_code"].ToString() == "200")
				{
					User.Login(json, false);
					req.output = null;
				}
				else if (secondReq.error == RequestError.None)
				{
					req.output = secondReq.json["response_text"].ToString();
				}
				else
				{
					req.output = Localization.Get("Login_ResponseError");
				}
			}
			else if (req.json["response_text"].ToString().Contains("Invalid nickname or password"))
			{
				req.output = Localization.Get("Login_Invalid");
			}
			else
			{
				req.output = req.json["response_text"].ToString();
			}
		}
	}

	public static IEnumerator CheckCode(string board_code, string device_token, string device_os, string board_type, Request req)
	{
		return ServerAPI.Post("check_code", req, new string[]
		{
			"user_id", User.Current.UserID,
			"token", User.Current.Token,
			"board_code", board_code,
			"device_token", device_token,
			"device_os", device_os,
			"board_type", board_type,
			"game_id", 1.ToString()
		});
	}

	public static IEnumerator Handshake(string user_id, string token, Request req)
	{
		return ServerAPI.Post("handshake", req, new string[]
		{
			"user_id", user_id,
			"token", token,
			"game_id", 1.ToString()
		});
	}

	public static IEnumerator ResetPassword(string email, Request req)
	{
		yield return ServerAPI.Instance.StartCoroutine(ServerAPI.Post("send_reset_password", req, new string[]
		{
			"email", email,
			"game_id", 1.ToString()
		}));
		if (req.error == RequestError.None)
		{
			if (req.json["response_code"].ToString() == "200")
			{
				req.output = Localization.Get("ForgotEmail_Complete");
			}
			else
			{
				req.output = req.json["response_text"].ToString();
			}
		}
	}

	public static IEnumerator GetGameSettings(Request req)
	{
		return ServerAPI.Post("get_economy_game_settings", req, new string[]
		{
			"user_id", User.Current.UserID,
			"token", User.Current.Token,
			"game_id", 1.ToString()
		});
	}

	public static IEnumerator GetMessages(string user_id, string token, Request req)
	{
		return ServerAPI.Get("get_messages", req, new string[]
		{
			"user_id", user_id,
			"token", token,
			"game_id", 1.ToString()
		});
	}

	public static IEnumerator MarkAllMessages(string user_id, string token, Request req)
	{
		return ServerAPI.Post("mark_all_messages", req, new string[]
		{
			"user_id", user_id,
			"token", token,
			"game_id", 1.ToString()
		});
	}

	public static IEnumerator Logout(Request req)
	{
		return ServerAPI.Post("sign_out", req, new string[]
		{
			"user_id", User.Current.UserID,
			"token", User.Current.Token,
			"game_id", 1.ToString()
		});
	}

	public static IEnumerator LoginFacebook(string facebook_id, string facebook_token, string first_name, string last_name, string email, string birthday, string county, char gender, string last_device_code, Request req)
	{
		return ServerAPI.Post("sign_in", req, new string[]
		{
			"facebook_id", facebook_id,
			"facebook_token", facebook_token,
			"first_name", first_name,
			"last_name", last_name,
			"email", email,
			"birthdate", birthday,
			"gender", gender.ToString(),
			"last_device_code", last_device_code,
			"game_id", 1.ToString()
		});
	}

	public static IEnumerator Register2(string email, string password, string nickname, char gender, string first_name, string last_name, string birthdate, Request req)
	{
		return ServerAPI.Post("sign_up", req, new string[]
		{
			"email", email,
			"nickname", nickname,
			"password", password,
			"first_name", first_name,
			"last_name", last_name,
			"birthdate", birthdate,
			"gender", gender.ToString(),
			"game_id", 1.ToString()
		});
	}

	public static IEnumerator CheckToken(Request req)
	{
		return ServerAPI.Get("is_token_valid", req, new string[]
		{
			"user_id", User.Current.UserID,
			"token", User.Current.Token,
			"game_id", 1.ToString()
		});
	}

	public static IEnumerator RouletteCheck(string userid, string token, Request req)
	{
		return ServerAPI.Get("is_ready_to_spin_roulette", req, new string[]
		{
			"user_id", userid,
			"token", token
		});
	}

	public static IEnumerator VersionCheck(Request req)
	{
		return ServerAPI.Get("get_versions", req, new string[]
		{
			"user_id", User.Current.UserID,
			"token", User.Current.Token,
			"game_id", 1.ToString()
		});
	}

	public static IEnumerator ExpansionPurshaced(string userid, string token, int expansion_id, Request req)
	{
		return ServerAPI.Post("expansion_purchased", req, new string[]
		{
			"user_id", userid,
			"token", token,
			"expansion_id", expansion_id.ToString()
		});
	}

	/// <summary>
	/// With no email, the email field is left out of the request rather than sent empty. Both
	/// branches send ServerAPI.UDID as both last_device_code and device_token.
	/// </summary>
	public static IEnumerator Register(string email, string password, string nickname, char gender, string device_os, Request req)
	{
		if (string.IsNullOrEmpty(email))
		{
			yield return ServerAPI.Instance.StartCoroutine(ServerAPI.Post("sign_up", req, new string[]
			{
				"nickname", nickname,
				"password", password,
				"gender", gender.ToString(),
				"last_device_code", ServerAPI.UDID,
				"device_os", device_os,
				"device_token", ServerAPI.UDID,
				"game_id", 1.ToString()
			}));
		}
		else
		{
			yield return ServerAPI.Instance.StartCoroutine(ServerAPI.Post("sign_up", req, new string[]
			{
				"email", email,
				"nickname", nickname,
				"password", password,
				"gender", gender.ToString(),
				"last_device_code", ServerAPI.UDID,
				"device_os", device_os,
				"device_token", ServerAPI.UDID,
				"game_id", 1.ToString()
			}));
		}
		// Uses the same handshake-then-login flow and req.output contract as LoginNormal, without
		// the special case for invalid credentials.
		if (req.error == RequestError.None)
		{
			if (req.json["response_code"].ToString() == "200")
			{
				Dictionary<string, object> user = req.json["user"] as Dictionary<string, object>;
				Dictionary<string, object> json = req.json;
				Request secondReq = new Request();
				yield return ServerAPI.Instance.StartCoroutine(Handshake(user["id"].ToString(), user["token"].ToString(), secondReq));
				if (secondReq.error == RequestError.None && secondReq.json["response_code"].ToString() == "200")
				{
					req.output = null;
					User.Login(json, false);
				}
				else if (secondReq.error == RequestError.None)
				{
					req.output = secondReq.json["response_text"].ToString();
				}
				else
				{
					req.output = Localization.Get("Login_ResponseError");
				}
			}
			else
			{
				req.output = req.json["response_text"].ToString();
			}
		}
	}
}
