/*
 * Static helpers that each package a few values into a dictionary and send them as a Unity
 * Analytics custom event with a fixed event name. Every method first checks the shared enabled
 * flag and returns without sending when it is false. Callers pass already-formatted strings for
 * most fields; a few methods build the string themselves or send raw numbers.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class MyAnalytics : MonoBehaviour {

	/// <summary>
	/// Shared switch read by every logging method; nothing in this class changes it, so events are
	/// always sent unless it is set to false here.
	/// </summary>
	private static bool enabled = true;

	public static void LogClick(string click){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		metaData["Button"] = click;
		// The dictionary is built fresh on each call, so events never share parameter state.
		Analytics.CustomEvent("Click", metaData);
	}

	public static void LogFail(string fail){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		metaData["Fail"] = fail;
		Analytics.CustomEvent("Fail", metaData);
	}

	/// <summary>
	/// All four values arrive as strings and are stored unchanged under the keys sessionGames,
	/// coins, googleAds and vidAds.
	/// </summary>
	public static void LogQuit(string sessionGameCount, string coins, string googleAds, string vidAds){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		metaData["sessionGames"] = sessionGameCount;
		metaData["coins"] = coins;
		metaData["googleAds"] = googleAds;
		metaData["vidAds"] = vidAds;
		Analytics.CustomEvent("Quit", metaData);
	}

	public static void LogAchievementClaim(string value){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		metaData["AchievementClaim"] = value;
		Analytics.CustomEvent("AchievementClaim", metaData);
	}

	public static void LogCoins(int val){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		metaData["Coins"] = val;
		Analytics.CustomEvent("Coins", metaData);
	}

	public static void LogTurnsUsed(int val){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		metaData["TurnsCount"] = val;
		// Sends the count twice: as a number and as a label, e.g. 7 becomes TurnsCount = 7 and
		// TurnsUsed = "turns_7".
		metaData ["TurnsUsed"] = "turns_" + val;
		Analytics.CustomEvent ("Turns", metaData);
	}

	public static void ShoppedItem(int level, int coins){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		// Example: level 3 with 40 coins sends ShoppedItem = "item_level_3" and CoinsLeft = "40";
		// the coins are converted to a string.
		metaData["ShoppedItem"] = "item_level_" + level;
		metaData["CoinsLeft"] = coins.ToString();
		Analytics.CustomEvent("ShoppedItem", metaData);
	}

	public static void LogSuccess(string success){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		metaData["Success"] = success;
		Analytics.CustomEvent("Success", metaData);
	}

	public static void LogFBPID(string other){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		metaData["PostID"] = other;
		Analytics.CustomEvent("FBPostID", metaData);
	}

	public static void LogTransaction(string currency, string price, string title){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		metaData["Currency"] = currency;
		metaData["Price"] = price;
		metaData["Title"] = title;
		Analytics.CustomEvent("Purchase", metaData);
	}

	public static void LogStart(){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		// The payload is constant; each call just records one session start under the event name
		// Game.
		metaData["session"] = "1";
		Analytics.CustomEvent("Game", metaData);
	}	

	public static void LogDuration(float duration){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		// Sent as the raw float, with no unit conversion here.
		metaData["SessionDuration"] = duration;
		Analytics.CustomEvent("Duration", metaData);
	}

	public static void LogLifeScore(string score){
		if (!enabled) {
			return;
		}

		var metaData = new Dictionary<string, object>();
		metaData["LifeScore"] = score;
		Analytics.CustomEvent("LifeScore", metaData);
	}
}
