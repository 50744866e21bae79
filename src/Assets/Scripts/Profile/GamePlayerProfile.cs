/*
 * Holds the player's settings, currency and per-level progress as static fields shared by every
 * scene. Load fills them from PlayerPrefs and Save writes them back under the same keys. Values
 * should not be trusted until Load has run, because the defaults here apply only until then.
 * Tunable prices, rates and counts sit alongside the persisted values but are not written by Save.
 */
using UnityEngine;

public class GamePlayerProfile {

	public static int LevelCount = 2;
	public static int CurrentLevelIndex = 0;
	public static string CurrentLevelName = string.Empty;
	public static string CurrentLevelTitle = string.Empty;
	public static Color CurrentLevelColor = Color.blue;

	public static int Crown2CoinRate = 150;
	public static int Diamond2CoinRate = 25;

	public static int DiamondTotalCount = 12;
	public static int CrownTotalCount = 3;
	public static int CrystalFreeTotalCount = 15;

	public static int ShowInterAdsPeriod = 3;
	public static int ShowReviveAdsPeriod = 5;
	public static int ReviveCoinPrice = 100;
	public static int Crystal50CoinPrice = 100;
	public static int CrystalGrowTime = 120;

	public static string Pending = "Pending";

	public static bool ShowHelpTip = false;

	public static bool IsFirstOpen = true;
	public static bool SoundEffectOn = true;
	public static bool MusicOn = true;

	public static SystemLanguage UILanguage = SystemLanguage.English;

	public static int CoinsCount = 0;
	public static int CrystalCount = 0;
	public static bool NoAds = false;
	public static bool UnlimitCrystal = false;

	/// <summary>
	/// These arrays are sized from LevelCount when the class initializes, and the Save and Load
	/// loops index up to LevelCount, so the two must stay equal.
	/// </summary>
	public static int[] LevelProgress = new int[LevelCount];
	public static int[] LevelDiamondCollectCount = new int[LevelCount];
	public static int[] LevelCrownCollectCount = new int[LevelCount];

	public static void Save() {
		// For IsFirstOpen, SoundEffectOn and MusicOn the stored value is inverted: 0 means true. A
		// missing key, which GetInt reads as 0, therefore loads as true.
		PlayerPrefs.SetInt ("IsFirstOpen", IsFirstOpen ? 0 : 1);
		PlayerPrefs.SetInt ("SoundEffectOn", SoundEffectOn ? 0 : 1);
		PlayerPrefs.SetInt ("MusicOn", MusicOn ? 0 : 1);
		PlayerPrefs.SetString ("UILanguage", UILanguage.ToString ());

		PlayerPrefs.SetInt ("CoinsCount", CoinsCount);
		PlayerPrefs.SetInt ("CrystalCount", CrystalCount);
		PlayerPrefs.SetInt ("NoAds", NoAds ? 1 : 0);
		PlayerPrefs.SetInt ("UnlimitCrystal", UnlimitCrystal ? 1 : 0);
		for (int i = 0; i < LevelCount; i++) {
			PlayerPrefs.SetInt ("LevelProgress" + i, LevelProgress [i]);
			PlayerPrefs.SetInt ("LevelDiamondCollectCount" + i, LevelDiamondCollectCount [i]);
			PlayerPrefs.SetInt ("LevelCrownCollectCount" + i, LevelCrownCollectCount [i]);
		}
	}

	public static void Load() {
		IsFirstOpen = PlayerPrefs.GetInt ("IsFirstOpen") == 0 ? true : false;
		SoundEffectOn = PlayerPrefs.GetInt ("SoundEffectOn") == 0 ? true : false;
		MusicOn = PlayerPrefs.GetInt ("MusicOn") == 0 ? true : false;

		// Both Chinese names fold into ChineseSimplified. An empty or unlisted stored value falls
		// back to the device language.
		if (PlayerPrefs.GetString ("UILanguage") == SystemLanguage.English.ToString ()) {
			UILanguage = SystemLanguage.English;
		} else if (PlayerPrefs.GetString ("UILanguage") == SystemLanguage.ChineseSimplified.ToString () ||
			PlayerPrefs.GetString ("UILanguage") == SystemLanguage.Chinese.ToString ()) {
			UILanguage = SystemLanguage.ChineseSimplified;
		} else if (PlayerPrefs.GetString ("UILanguage") == SystemLanguage.ChineseTraditional.ToString ()) {
			UILanguage = SystemLanguage.ChineseTraditional;
		} else if (PlayerPrefs.GetString ("UILanguage") == SystemLanguage.Japanese.ToString ()) {
			UILanguage = SystemLanguage.Japanese;
		} else {
			UILanguage = Application.systemLanguage;
		}

		// On first run the player starts with 100 coins and the full free crystal count, both
		// written straight to PlayerPrefs.
		if (IsFirstOpen) {
			CoinsCount = 100;
			PlayerPrefs.SetInt ("CoinsCount", CoinsCount);

			CrystalCount = CrystalFreeTotalCount;
			PlayerPrefs.SetInt ("CrystalCount", CrystalCount);
		} else {
			CoinsCount = PlayerPrefs.GetInt ("CoinsCount");
			CrystalCount = PlayerPrefs.GetInt ("CrystalCount");
			// Crystals are topped up to the free amount on every load: a stored 7 becomes 15 when
			// CrystalFreeTotalCount is 15.
			if (CrystalCount < CrystalFreeTotalCount) {
				CrystalCount = CrystalFreeTotalCount;
				PlayerPrefs.SetInt ("CrystalCount", CrystalCount);
			}
		}

		// NoAds and UnlimitCrystal use the plain encoding where 1 means true.
		NoAds = PlayerPrefs.GetInt ("NoAds") == 0 ? false : true;
		UnlimitCrystal = PlayerPrefs.GetInt ("UnlimitCrystal") == 0 ? false : true;
		for (int i = 0; i < LevelCount; i++) {
			LevelProgress [i] = PlayerPrefs.GetInt ("LevelProgress" + i);
			LevelDiamondCollectCount [i] = PlayerPrefs.GetInt ("LevelDiamondCollectCount" + i);
			LevelCrownCollectCount [i] = PlayerPrefs.GetInt ("LevelCrownCollectCount" + i);
		}
	}
}
