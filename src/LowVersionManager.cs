/*
 * Picks the next match to play from big and sub level indices stored in PlayerPrefs, using the
 * level table in XGameConfigs. checkNextLv moves to the next match and rolls over to the next big
 * level. Past the last big level it stores -1 and recurses into a random pick. For the chosen
 * match it clears the star and car requirements, writes the indices to XGlobal and marks the big
 * level unlocked.
 */
using UnityEngine;

public class LowVersionManager {
	private static bool hasInit = false;

	public LowVersionManager() {
	}
	static string CUR_BIG_LV = "CurBigLv";
	static string CUR_SUB_LV = "CurSubLv";

	public static void init() {
		if (hasInit)
			return;
		hasInit = true;
	}

	public static void checkNextLv(out int bigLv, out int subLv) {
		int curBigLv = getCurBigLv();
		int curSubLv = getCurSubLv();
		bigLv = curBigLv;
		subLv = curSubLv;

		if (curBigLv < 0) { //随机
			curBigLv = Random.Range(0, XGameConfigs.instance.matchLevels.Length);
			curSubLv = Random.Range(0, XGameConfigs.instance.matchLevels[curBigLv].matches.Length);
		} else if (XGameConfigs.instance.matchLevels.Length > curBigLv) {
			// With the stored defaults (0, -1), the first call yields big level 0, match 0.
			++curSubLv;
			if (curSubLv >= XGameConfigs.instance.matchLevels[curBigLv].matches.Length) {
				curSubLv = 0;
				++curBigLv;
				if (curBigLv >= XGameConfigs.instance.matchLevels.Length) {
					updateCurBigLv(-1);
					checkNextLv(out bigLv, out subLv);
				}
			}
		}

		// Skipped when the big index ran past the table, leaving the out values set by the
		// recursive call.
		if (curBigLv < XGameConfigs.instance.matchLevels.Length && (curSubLv < XGameConfigs.instance.matchLevels [curBigLv].matches.Length ) ) {
			XGameConfigs.MatchLevel ml = XGameConfigs.instance.matchLevels[curBigLv];
			ml.unlockStarNum = 0;
			ml.saleCarName = XGameConfigs.instance.cars[0].name;

			XGameConfigs.Match mm = ml.matches[curSubLv];
			mm.needCarIdx = -1;
			mm.needCarRange = XGameConfigs.CarRange.None;
			XGlobal.curBigLv = bigLv = curBigLv;
			XGlobal.curSubLv = subLv = curSubLv;
			
			LocalDB.updateBigLevelUnlocked(curBigLv, true);
			
		}
	}

	public static void updateCurBigLv(int lv) {
		PlayerPrefs.SetInt(CUR_BIG_LV, lv);
	}

	public static int getCurBigLv() {
		return PlayerPrefs.GetInt(CUR_BIG_LV, 0);
	}

	public static void updateCurSubLv(int lv) {
		PlayerPrefs.SetInt(CUR_SUB_LV, lv);
	}

	public static int getCurSubLv() {
		return PlayerPrefs.GetInt(CUR_SUB_LV, -1);
	}

}
