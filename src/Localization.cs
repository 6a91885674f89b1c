/*
 * Loads one language's text from a Resources text asset of KEY=value lines into a dictionary keyed
 * by an int hash of each key, and answers lookups by hash, by string or by the Keys enum. The
 * static constructor loads English on first use of the class; InitializeLanguage can later replace
 * the table and then raises OnLanguageChanged. Keys pass through ReformatKey and HashKey both when
 * loading and when looking up, so the two sides stay in step only while both use the same
 * functions. Each lookup returns a fallback string when an entry is missing: the number, the enum
 * name or the caller's key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    /// <summary>
    /// Each value must equal HashKey of the member's name, as computed when the language file is
    /// loaded. After renaming or adding a member, recompute the value the same way or
    /// lookups fall back to the name.
    /// </summary>
    public enum Keys
    {
        /// <summary>
        /// Negative values come from the unchecked wrap in HashKey when a name's running sum passes
        /// int range, not from any special meaning.
        /// </summary>
        ACCOUNT_CREATE_FAILED = -315790802,
        ASTEROID_ALERT = -1466976072,
        CANCEL = 1980572282,
        CANNOT_USE_NAME = 560038431,
        CLOSE = 64218584,
        COMPLETE = 183181625,
        CONNECTING = -290559304,
        CONNECTION_FAILED = 1074054334,
        CREATE_ROOM_FAILED = 1459538270,
        CREDITS = 1746616442,
        DANGER = 2009205283,
        DEVELOPER = -1589053526,
        DISCONNECTED = 935892539,
        ENTER_NAME = -303919182,
        ENTER_NAME_TEXT = -1451268710,
        ERROR = 66247144,
        FAILED_TO_CONNECT = 1888174152,
        FB_SHARE_FAIL = 680718081,
        FB_SHARE_GAME = 680747989,
        FB_SHARE_SCORE = -360504593,
        FINDING_PILOTS = 2117894737,
        FLIP_BONUS = -1653490259,
        FRIENDS = 117888373,
        GAME_OVER = -477802239,
        GLOBAL = 2105276323,
        /// <summary>
        /// Short names like this one give small hashes because HashKey of a few characters is
        /// small: 71 * 31 + 79.
        /// </summary>
        GO = 2280,
        HIGH_SCORE = 1395473813,
        IAP_RESTORED = 1990690237,
        /// <summary>
        /// Names that differ only in their last character differ in hash by the difference of those
        /// characters, so ITEM_DESC_0 to ITEM_DESC_9 step by one; ITEM_NAME_, ITEMPACK_NAME_ and
        /// SHIP_CATEGORY_ follow the same pattern.
        /// </summary>
        ITEM_DESC_0 = -337043282,
        ITEM_DESC_1 = -337043281,
        /// <summary>
        /// ITEM_DESC_10 is ITEM_DESC_1's hash times 31 plus 48 for '0', wrapped to 32 bits:
        /// -337043281 * 31 + 48 = -10448341663, which wraps to -1858407071.
        /// </summary>
        ITEM_DESC_10 = -1858407071,
        ITEM_DESC_11 = -1858407070,
        ITEM_DESC_12 = -1858407069,
        ITEM_DESC_2 = -337043280,
        ITEM_DESC_3 = -337043279,
        ITEM_DESC_4 = -337043278,
        ITEM_DESC_5 = -337043277,
        ITEM_DESC_6 = -337043276,
        ITEM_DESC_7 = -337043275,
        ITEM_DESC_8 = -337043274,
        ITEM_DESC_9 = -337043273,
        ITEM_NAME_0 = -54622680,
        ITEM_NAME_1 = -54622679,
        ITEM_NAME_10 = -1693303001,
        ITEM_NAME_11 = -1693303000,
        ITEM_NAME_12 = -1693302999,
        ITEM_NAME_2 = -54622678,
        ITEM_NAME_3 = -54622677,
        ITEM_NAME_4 = -54622676,
        ITEM_NAME_5 = -54622675,
        ITEM_NAME_6 = -54622674,
        ITEM_NAME_7 = -54622673,
        ITEM_NAME_8 = -54622672,
        ITEM_NAME_9 = -54622671,
        ITEMCHOOSER_HEADER = 1837804548,
        ITEMCOUNT_LEFT = 1742613674,
        ITEMPACK_NAME_0 = 1264041839,
        ITEMPACK_NAME_1 = 1264041840,
        ITEMPACK_NAME_2 = 1264041841,
        ITEMPACK_NAME_3 = 1264041842,
        ITEMPACK_NAME_4 = 1264041843,
        ITEMPACK_NAME_5 = 1264041844,
        LEADERBOARD_FAILED = -1417447585,
        LEADERBOARDS = 968650902,
        LEFT_THRUSTER = 1295270973,
        LOADING = 1054633244,
        LOGIN_TO_PLAY = -1002779774,
        MENU = 2362719,
        MULTIPLAYER = -1579649734,
        NAME_ALREADY_TAKEN = -351703252,
        NAME_YOUR_SHIP = 909379092,
        NEAR_MISS = 743190195,
        NEW_HIGH_SCORE = 1280243124,
        NEW_SHIP_SUBTEXT = -589490007,
        NEW_SHIP_UNLOCKED = 755342599,
        PLAY = 2458420,
        PLAYERS_READY = -1757373290,
        POINTS = -1929424669,
        PUBLISHED_BY = 458735720,
        PURCHASE_COMPLETE = 923692727,
        PURCHASE_CONFIRM_HEADER = -621157366,
        PURCHASE_CONFIRM_SHIP = -1350034695,
        RANK = 2507820,
        RATE_GAME = -1262631951,
        REMOVE_ADS = 1584936533,
        RETRY = 77867656,
        RIGHT_THRUSTER = 333608424,
        SCORE = 78726770,
        SEARCHING_GALAXY = -1055555115,
        SHIP_CATEGORY_0 = -1099663598,
        SHIP_CATEGORY_1 = -1099663597,
        SHIP_CATEGORY_2 = -1099663596,
        SHIP_CATEGORY_3 = -1099663595,
        SHIP_PACK_ST_DESC = 744090284,
        SHIP_STAT_SPEED = -1861066657,
        SHIP_STAT_SPIN = -614223606,
        SHIP_STAT_STABILITY = -850103359,
        /// <summary>
        /// In SHIP00_NAME to SHIP09_NAME the changing digit has five characters after it, so each
        /// step adds 31^5 = 28629151: -81635410 + 28629151 = -53006259 for SHIP01_NAME.
        /// </summary>
        SHIP00_NAME = -81635410,
        SHIP01_NAME = -53006259,
        SHIP02_NAME = -24377108,
        SHIP03_NAME = 4252043,
        SHIP04_NAME = 32881194,
        SHIP05_NAME = 61510345,
        SHIP06_NAME = 90139496,
        SHIP07_NAME = 118768647,
        SHIP08_NAME = 147397798,
        SHIP09_NAME = 176026949,
        /// <summary>
        /// Raising the tens digit by one adds 31^6 = 887503681 to the hash with the same units
        /// digit, so SHIP10_NAME = -81635410 + 887503681 = 805868271.
        /// </summary>
        SHIP10_NAME = 805868271,
        SHIP11_NAME = 834497422,
        SHIP12_NAME = 863126573,
        SHIP13_NAME = 891755724,
        SHIP14_NAME = 920384875,
        SHIP15_NAME = 949014026,
        SHIP16_NAME = 977643177,
        SHIP17_NAME = 1006272328,
        SHIP18_NAME = 1034901479,
        SHIP19_NAME = 1063530630,
        SHIP20_NAME = 1693371952,
        SHIP21_NAME = 1722001103,
        SHOP = 2544374,
        SUPPORT_WS = -128773780,
        TAP_TO_CONTINUE = -1994501329,
        UNLOCK_SHIPS_HEADER = 452279120,
        UPLINK_ESTABLISHED = 580066126,
        UPLOAD_PLEASE_WAIT = -1069677716,
        UPLOADING = -269267423,
        WATCH_AD = 1327803827,
        WEEKLY = -1738378111,
        WINNER = -1734413249,
        WONKY_SHIP = -1989962441
    }
    /// <summary>
    /// Only each member's name is used here: InitializeLanguage turns it into the asset path
    /// Localization/&lt;name&gt; with ToString, so a member must match an asset name and renaming
    /// one changes which asset loads. The numbers are not read by this class.
    /// </summary>
    public enum Languages
    {
        Korean = -2041773788,
        SimplifiedChinese = -1368939947,
        Portugese = -1155610204,
        Russian = -1074763917,
        Japanese = -688086063,
        Italian = -517823520,
        Spanish = -347177772,
        TraditionalChinese = -200612506,
        English = 60895824,
        French = 2112439738,
        German = 2129449382,
    }
    /// <summary>
    /// Holds the current language only, keyed by HashKey of the reformatted key; InitializeLanguage
    /// clears and refills it and every GetString overload reads it directly. The loader only fills
    /// it through Add, so at most one entry per hash survives a load.
    /// </summary>
    public static Dictionary<int, string> localizedStrings;
    /// <summary>
    /// Raised at the end of each InitializeLanguage, after the table is refilled and
    /// currentLanguage is set, so handlers can re-read strings. During the static constructor's
    /// English load it is still null, because any access to this field first runs that constructor.
    /// </summary>
    public static Action OnLanguageChanged;

    /// <summary>
    /// Set only after the parse loop finishes, so it names the language whose lines are in
    /// localizedStrings even when some of those lines failed to parse.
    /// </summary>
    public static Languages currentLanguage;

    /// <summary>
    /// Runs once, before any member of the class is first used; the dictionary must exist before
    /// InitializeLanguage because that method calls Clear on it. An exception here is rethrown by
    /// the runtime as TypeInitializationException on every later access to the class.
    /// </summary>
    static Localization()
    {
        localizedStrings = new Dictionary<int, string>();

        InitializeLanguage(Languages.English);
    }

    /// <summary>
    /// Replaces the whole table with the parsed lines of the asset named after the language, then
    /// records the language and notifies subscribers. A line that fails to parse is logged and
    /// skipped instead of stopping the load.
    /// </summary>
    public static void InitializeLanguage(Languages language)
    {
        // Resources.Load returns null when no TextAsset exists at that path; reading text on the
        // next line then throws before the Clear below, so the previous table and currentLanguage
        // stay as they were and the exception reaches the caller.
        TextAsset languageAsset = Resources.Load<TextAsset>("Localization/" + language.ToString());

        // Splitting on '\n' alone leaves a '\r' at the end of each line of a CRLF file, which is
        // stripped from the value later. A trailing newline yields a final empty element, which
        // the empty check skips.
        string[] languageDatabase = languageAsset.text.Split('\n');

        // Clearing only after the asset has loaded and split means that, from here on, no entry
        // from the previous language survives, even for keys the new file lacks or fails to parse.
        localizedStrings.Clear();

        for (int i = 0; i < languageDatabase.Length; i++)
        {
            try
            {
                // Only a truly empty element is skipped here; any other line without '=' fails in
                // the Remove below and ends up in the catch.
                if (string.IsNullOrEmpty(languageDatabase[i]))
                    continue;

                // Only the text before the first '=' becomes the key; later '=' characters stay in
                // the value because the value is cut by that length. For "ITEM-NAME-3 = a=b" the
                // key becomes "ITEM_NAME_3". With no '=' at all, keyval[0] is the whole line and
                // the Remove asks for one character too many, throwing
                // ArgumentOutOfRangeException.
                string[] keyval = languageDatabase[i].Split('=');
                string key = ReformatKey(keyval[0]);

                // The value starts after the first '=', whatever spaces surround the key. For
                // "A = x" the value read is " x".
                string val = languageDatabase[i].Remove(0, keyval[0].Length + 1);
                // Trims only CR and LF, so the '\r' of a CRLF line goes while spaces and tabs at
                // either end of the value stay in the stored text.
                val = val.Trim(new char[] { '\r', '\n' });

                // Add throws ArgumentException when the hash is already present, either from a
                // repeated key or from two different keys with the same hash; the catch logs it
                // and the first entry stays.
                localizedStrings.Add(HashKey(key), val);
            }
            catch (Exception exp)
            {
                // i is the zero-based index into languageDatabase, so the reported line is one
                // less than an editor's line number; the raw line is logged with the exception and
                // the loop moves on.
                Debug.LogError(string.Format("Error parsing {0} line {1}: {2}", language, i, languageDatabase[i]));
                Debug.LogException(exp);
            }
        }

        currentLanguage = language;
        if (OnLanguageChanged != null)
            OnLanguageChanged();
    }

    /// <summary>
    /// Lookup by an already computed hash, as the properties use it; a missing entry returns the
    /// hash in decimal, e.g. "1980572282" for Keys.CANCEL.
    /// </summary>
    public static string GetString(int key)
    {
        if (localizedStrings.ContainsKey(key) == false)
            return key.ToString();

        return localizedStrings[key];
    }
    /// <summary>
    /// Normalizes the key the same way the loader does, so "ITEM-NAME-3" and " ITEM_NAME_3 " find
    /// the same entry, while case is kept, so "item_name_3" does not. A null or empty key gives an
    /// empty string, and a missing key gives back the caller's key unchanged, not its reformatted
    /// form.
    /// </summary>
    public static string GetString(string key)
    {
        if (string.IsNullOrEmpty(key))
            return string.Empty;

        int hashKey = HashKey(ReformatKey(key));

        if (!localizedStrings.ContainsKey(hashKey))
            return key;

        return localizedStrings[hashKey];
    }
    /// <summary>
    /// Builds the key with string.Format before reformatting, so GetStringFormat("ITEM_NAME_{0}",
    /// 3) looks up ITEM_NAME_3. A missing entry returns the reformatted key rather than the format,
    /// and string.Format throws FormatException when the format refers to more arguments than were
    /// passed.
    /// </summary>
    public static string GetStringFormat(string format, params object[] args)
    {
        if (string.IsNullOrEmpty(format))
            return string.Empty;

        string key = ReformatKey(string.Format(format, args));
        int hashKey = HashKey(key);

        if (!localizedStrings.ContainsKey(hashKey))
            return key;

        return localizedStrings[hashKey];
    }
    /// <summary>
    /// Falls back to the member name, e.g. "CANCEL", unlike the int overload and the properties,
    /// which show the number. The containment check is repeated inside GetString(int), so a present
    /// entry is looked up twice.
    /// </summary>
    public static string GetString(Keys key)
    {
        int k = (int)key;

        if (localizedStrings.ContainsKey(k) == false)
            return key.ToString();

        return GetString(k);
    }
    /// <summary>
    /// Used on both the loading and the lookup side so the stored and searched hashes agree: '-'
    /// becomes '_' and surrounding whitespace is removed, while letter case is kept.
    /// </summary>
    private static string ReformatKey(string key)
    {
        return key.Replace('-', '_').Trim();
    }
    /// <summary>
    /// The same on every runtime: h = h * 31 + c over the characters.
    /// </summary>
    private static int HashKey(string key)
    {
        int hash = 0;
        for (int i = 0; i < key.Length; i++)
            hash = unchecked(hash * 31 + key[i]);
        return hash;
    }

    /// <summary>
    /// Each property passes its Keys value as an int, so a missing entry shows the number rather
    /// than the name.
    /// </summary>
    public static string ACCOUNT_CREATE_FAILED
    {
        get
        {
            return GetString((int)Keys.ACCOUNT_CREATE_FAILED);
        }
    }
    public static string ASTEROID_ALERT
    {
        get
        {
            return GetString((int)Keys.ASTEROID_ALERT);
        }
    }
    public static string CANCEL
    {
        get
        {
            return GetString((int)Keys.CANCEL);
        }
    }
    public static string CANNOT_USE_NAME
    {
        get
        {
            return GetString((int)Keys.CANNOT_USE_NAME);
        }
    }
    public static string CLOSE
    {
        get
        {
            return GetString((int)Keys.CLOSE);
        }
    }
    public static string COMPLETE
    {
        get
        {
            return GetString((int)Keys.COMPLETE);
        }
    }
    public static string CONNECTING
    {
        get
        {
            return GetString((int)Keys.CONNECTING);
        }
    }
    public static string CONNECTION_FAILED
    {
        get
        {
            return GetString((int)Keys.CONNECTION_FAILED);
        }
    }
    public static string CREATE_ROOM_FAILED
    {
        get
        {
            return GetString((int)Keys.CREATE_ROOM_FAILED);
        }
    }
    public static string CREDITS
    {
        get
        {
            return GetString((int)Keys.CREDITS);
        }
    }
    public static string DANGER
    {
        get
        {
            return GetString((int)Keys.DANGER);
        }
    }
    public static string DEVELOPER
    {
        get
        {
            return GetString((int)Keys.DEVELOPER);
        }
    }
    public static string DISCONNECTED
    {
        get
        {
            return GetString((int)Keys.DISCONNECTED);
        }
    }
    public static string ENTER_NAME
    {
        get
        {
            return GetString((int)Keys.ENTER_NAME);
        }
    }
    public static string ENTER_NAME_TEXT
    {
        get
        {
            return GetString((int)Keys.ENTER_NAME_TEXT);
        }
    }
    public static string ERROR
    {
        get
        {
            return GetString((int)Keys.ERROR);
        }
    }
    public static string FAILED_TO_CONNECT
    {
        get
        {
            return GetString((int)Keys.FAILED_TO_CONNECT);
        }
    }
    public static string FB_SHARE_FAIL
    {
        get
        {
            return GetString((int)Keys.FB_SHARE_FAIL);
        }
    }
    public static string FB_SHARE_GAME
    {
        get
        {
            return GetString((int)Keys.FB_SHARE_GAME);
        }
    }
    public static string FB_SHARE_SCORE
    {
        get
        {
            return GetString((int)Keys.FB_SHARE_SCORE);
        }
    }
    public static string FINDING_PILOTS
    {
        get
        {
            return GetString((int)Keys.FINDING_PILOTS);
        }
    }
    public static string FLIP_BONUS
    {
        get
        {
            return GetString((int)Keys.FLIP_BONUS);
        }
    }
    public static string FRIENDS
    {
        get
        {
            return GetString((int)Keys.FRIENDS);
        }
    }
    public static string GAME_OVER
    {
        get
        {
            return GetString((int)Keys.GAME_OVER);
        }
    }
    public static string GLOBAL
    {
        get
        {
            return GetString((int)Keys.GLOBAL);
        }
    }
    public static string GO
    {
        get
        {
            return GetString((int)Keys.GO);
        }
    }
    public static string HIGH_SCORE
    {
        get
        {
            return GetString((int)Keys.HIGH_SCORE);
        }
    }
    public static string IAP_RESTORED
    {
        get
        {
            return GetString((int)Keys.IAP_RESTORED);
        }
    }
    public static string ITEM_DESC_0
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_0);
        }
    }
    public static string ITEM_DESC_1
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_1);
        }
    }
    public static string ITEM_DESC_10
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_10);
        }
    }
    public static string ITEM_DESC_11
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_11);
        }
    }
    public static string ITEM_DESC_12
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_12);
        }
    }
    public static string ITEM_DESC_2
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_2);
        }
    }
    public static string ITEM_DESC_3
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_3);
        }
    }
    public static string ITEM_DESC_4
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_4);
        }
    }
    public static string ITEM_DESC_5
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_5);
        }
    }
    public static string ITEM_DESC_6
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_6);
        }
    }
    public static string ITEM_DESC_7
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_7);
        }
    }
    public static string ITEM_DESC_8
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_8);
        }
    }
    public static string ITEM_DESC_9
    {
        get
        {
            return GetString((int)Keys.ITEM_DESC_9);
        }
    }
    public static string ITEM_NAME_0
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_0);
        }
    }
    public static string ITEM_NAME_1
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_1);
        }
    }
    public static string ITEM_NAME_10
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_10);
        }
    }
    public static string ITEM_NAME_11
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_11);
        }
    }
    public static string ITEM_NAME_12
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_12);
        }
    }
    public static string ITEM_NAME_2
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_2);
        }
    }
    public static string ITEM_NAME_3
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_3);
        }
    }
    public static string ITEM_NAME_4
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_4);
        }
    }
    public static string ITEM_NAME_5
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_5);
        }
    }
    public static string ITEM_NAME_6
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_6);
        }
    }
    public static string ITEM_NAME_7
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_7);
        }
    }
    public static string ITEM_NAME_8
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_8);
        }
    }
    public static string ITEM_NAME_9
    {
        get
        {
            return GetString((int)Keys.ITEM_NAME_9);
        }
    }
    public static string ITEMCHOOSER_HEADER
    {
        get
        {
            return GetString((int)Keys.ITEMCHOOSER_HEADER);
        }
    }
    public static string ITEMCOUNT_LEFT
    {
        get
        {
            return GetString((int)Keys.ITEMCOUNT_LEFT);
        }
    }
    public static string ITEMPACK_NAME_0
    {
        get
        {
            return GetString((int)Keys.ITEMPACK_NAME_0);
        }
    }
    public static string ITEMPACK_NAME_1
    {
        get
        {
            return GetString((int)Keys.ITEMPACK_NAME_1);
        }
    }
    public static string ITEMPACK_NAME_2
    {
        get
        {
            return GetString((int)Keys.ITEMPACK_NAME_2);
        }
    }
    public static string ITEMPACK_NAME_3
    {
        get
        {
            return GetString((int)Keys.ITEMPACK_NAME_3);
        }
    }
    public static string ITEMPACK_NAME_4
    {
        get
        {
            return GetString((int)Keys.ITEMPACK_NAME_4);
        }
    }
    public static string ITEMPACK_NAME_5
    {
        get
        {
            return GetString((int)Keys.ITEMPACK_NAME_5);
        }
    }
    public static string LEADERBOARD_FAILED
    {
        get
        {
            return GetString((int)Keys.LEADERBOARD_FAILED);
        }
    }
    public static string LEADERBOARDS
    {
        get
        {
            return GetString((int)Keys.LEADERBOARDS);
        }
    }
    public static string LEFT_THRUSTER
    {
        get
        {
            return GetString((int)Keys.LEFT_THRUSTER);
        }
    }
    public static string LOADING
    {
        get
        {
            return GetString((int)Keys.LOADING);
        }
    }
    public static string LOGIN_TO_PLAY
    {
        get
        {
            return GetString((int)Keys.LOGIN_TO_PLAY);
        }
    }
    public static string MENU
    {
        get
        {
            return GetString((int)Keys.MENU);
        }
    }
    public static string MULTIPLAYER
    {
        get
        {
            return GetString((int)Keys.MULTIPLAYER);
        }
    }
    public static string NAME_ALREADY_TAKEN
    {
        get
        {
            return GetString((int)Keys.NAME_ALREADY_TAKEN);
        }
    }
    public static string NAME_YOUR_SHIP
    {
        get
        {
            return GetString((int)Keys.NAME_YOUR_SHIP);
        }
    }
    public static string NEAR_MISS
    {
        get
        {
            return GetString((int)Keys.NEAR_MISS);
        }
    }
    public static string NEW_HIGH_SCORE
    {
        get
        {
            return GetString((int)Keys.NEW_HIGH_SCORE);
        }
    }
    public static string NEW_SHIP_SUBTEXT
    {
        get
        {
            return GetString((int)Keys.NEW_SHIP_SUBTEXT);
        }
    }
    public static string NEW_SHIP_UNLOCKED
    {
        get
        {
            return GetString((int)Keys.NEW_SHIP_UNLOCKED);
        }
    }
    public static string PLAY
    {
        get
        {
            return GetString((int)Keys.PLAY);
        }
    }
    public static string PLAYERS_READY
    {
        get
        {
            return GetString((int)Keys.PLAYERS_READY);
        }
    }
    public static string POINTS
    {
        get
        {
            return GetString((int)Keys.POINTS);
        }
    }
    public static string PUBLISHED_BY
    {
        get
        {
            return GetString((int)Keys.PUBLISHED_BY);
        }
    }
    public static string PURCHASE_COMPLETE
    {
        get
        {
            return GetString((int)Keys.PURCHASE_COMPLETE);
        }
    }
    public static string PURCHASE_CONFIRM_HEADER
    {
        get
        {
            return GetString((int)Keys.PURCHASE_CONFIRM_HEADER);
        }
    }
    public static string PURCHASE_CONFIRM_SHIP
    {
        get
        {
            return GetString((int)Keys.PURCHASE_CONFIRM_SHIP);
        }
    }
    public static string RANK
    {
        get
        {
            return GetString((int)Keys.RANK);
        }
    }
    public static string RATE_GAME
    {
        get
        {
            return GetString((int)Keys.RATE_GAME);
        }
    }
    public static string REMOVE_ADS
    {
        get
        {
            return GetString((int)Keys.REMOVE_ADS);
        }
    }
    public static string RETRY
    {
        get
        {
            return GetString((int)Keys.RETRY);
        }
    }
    public static string RIGHT_THRUSTER
    {
        get
        {
            return GetString((int)Keys.RIGHT_THRUSTER);
        }
    }
    public static string SCORE
    {
        get
        {
            return GetString((int)Keys.SCORE);
        }
    }
    public static string SEARCHING_GALAXY
    {
        get
        {
            return GetString((int)Keys.SEARCHING_GALAXY);
        }
    }
    public static string SHIP_CATEGORY_0
    {
        get
        {
            return GetString((int)Keys.SHIP_CATEGORY_0);
        }
    }
    public static string SHIP_CATEGORY_1
    {
        get
        {
            return GetString((int)Keys.SHIP_CATEGORY_1);
        }
    }
    public static string SHIP_CATEGORY_2
    {
        get
        {
            return GetString((int)Keys.SHIP_CATEGORY_2);
        }
    }
    public static string SHIP_CATEGORY_3
    {
        get
        {
            return GetString((int)Keys.SHIP_CATEGORY_3);
        }
    }
    public static string SHIP_PACK_ST_DESC
    {
        get
        {
            return GetString((int)Keys.SHIP_PACK_ST_DESC);
        }
    }
    public static string SHIP_STAT_SPEED
    {
        get
        {
            return GetString((int)Keys.SHIP_STAT_SPEED);
        }
    }
    public static string SHIP_STAT_SPIN
    {
        get
        {
            return GetString((int)Keys.SHIP_STAT_SPIN);
        }
    }
    public static string SHIP_STAT_STABILITY
    {
        get
        {
            return GetString((int)Keys.SHIP_STAT_STABILITY);
        }
    }
    public static string SHIP00_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP00_NAME);
        }
    }
    public static string SHIP01_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP01_NAME);
        }
    }
    public static string SHIP02_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP02_NAME);
        }
    }
    public static string SHIP03_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP03_NAME);
        }
    }
    public static string SHIP04_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP04_NAME);
        }
    }
    public static string SHIP05_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP05_NAME);
        }
    }
    public static string SHIP06_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP06_NAME);
        }
    }
    public static string SHIP07_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP07_NAME);
        }
    }
    public static string SHIP08_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP08_NAME);
        }
    }
    public static string SHIP09_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP09_NAME);
        }
    }
    public static string SHIP10_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP10_NAME);
        }
    }
    public static string SHIP11_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP11_NAME);
        }
    }
    public static string SHIP12_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP12_NAME);
        }
    }
    public static string SHIP13_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP13_NAME);
        }
    }
    public static string SHIP14_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP14_NAME);
        }
    }
    public static string SHIP15_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP15_NAME);
        }
    }
    public static string SHIP16_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP16_NAME);
        }
    }
    public static string SHIP17_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP17_NAME);
        }
    }
    public static string SHIP18_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP18_NAME);
        }
    }
    public static string SHIP19_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP19_NAME);
        }
    }
    public static string SHIP20_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP20_NAME);
        }
    }
    public static string SHIP21_NAME
    {
        get
        {
            return GetString((int)Keys.SHIP21_NAME);
        }
    }
    public static string SHOP
    {
        get
        {
            return GetString((int)Keys.SHOP);
        }
    }
    public static string SUPPORT_WS
    {
        get
        {
            return GetString((int)Keys.SUPPORT_WS);
        }
    }
    public static string TAP_TO_CONTINUE
    {
        get
        {
            return GetString((int)Keys.TAP_TO_CONTINUE);
        }
    }
    public static string UNLOCK_SHIPS_HEADER
    {
        get
        {
            return GetString((int)Keys.UNLOCK_SHIPS_HEADER);
        }
    }
    public static string UPLINK_ESTABLISHED
    {
        get
        {
            return GetString((int)Keys.UPLINK_ESTABLISHED);
        }
    }
    public static string UPLOAD_PLEASE_WAIT
    {
        get
        {
            return GetString((int)Keys.UPLOAD_PLEASE_WAIT);
        }
    }
    public static string UPLOADING
    {
        get
        {
            return GetString((int)Keys.UPLOADING);
        }
    }
    public static string WATCH_AD
    {
        get
        {
            return GetString((int)Keys.WATCH_AD);
        }
    }
    public static string WEEKLY
    {
        get
        {
            return GetString((int)Keys.WEEKLY);
        }
    }
    public static string WINNER
    {
        get
        {
            return GetString((int)Keys.WINNER);
        }
    }
    public static string WONKY_SHIP
    {
        // Each read goes to localizedStrings, so the text follows the current language; a caller
        // that stores the result keeps the old language's text until it reads again, for instance
        // from an OnLanguageChanged handler.
        get
        {
            return GetString((int)Keys.WONKY_SHIP);
        }
    }
}
