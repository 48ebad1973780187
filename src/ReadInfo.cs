/*
 * Loads game data from text assets under Resources and parses it into grids, lists and StageInfo
 * objects. Most readers split the asset on '\n', then split each line on single spaces or commas.
 * Numbers are parsed with the invariant culture so that decimal points work on any device locale.
 * readStageInfo is a small line-by-line parser: it checks a fixed header, then offers each
 * optional block, in a fixed order, to a helper that takes the current line index and returns the
 * index after the block, or -1 to abort the whole stage. Unparsable numbers mostly fall back to a
 * default, while structural mismatches return null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
public static class ReadInfo
{
    /// <summary>
    /// Reads a 211 by 133 walkability grid from a single run of characters: '0' is false and any
    /// other character is true. The loops walk coordinates i from -105 to 105 and j from -66 to 66,
    /// offset by 105 and 66 to get array indices. For example, i = 0, j = 0 reads character 105 *
    /// 133 + 66 = 14031 into sceneMap[105, 66]. No line breaks are skipped, so the text must hold
    /// the cells back to back.
    /// </summary>
    public static bool[,] readSceneMap(string sceneMapName)
    {
        bool[,] sceneMap = new bool[211, 133];
        TextAsset textAsset = (TextAsset)Resources.Load(sceneMapName);
        string sceneMapText = textAsset.text;
        // A text shorter than 211 * 133 = 28063 characters throws out of range inside the loop,
        // and the catch turns that into a null result instead of a half-filled grid.
        try {
            for (int i = -105; i < 106; i++)
                for (int j = -66; j < 67; j++)
                {
                    if (sceneMapText[(i + 105) * 133 + (j + 66)].Equals('0'))
                    {
                        sceneMap[i + 105, j + 66] = false;
                    }
                    else
                    {
                        sceneMap[i + 105, j + 66] = true;
                    }
                }
        }
        catch (Exception)
        {
            sceneMap = null;
        }
        return sceneMap;
    }

    /// <summary>
    /// Each line of the Player asset must hold eight space-separated floats in the order of the
    /// parses below, giving one list entry per line; a trailing '\r' is accepted as trailing white
    /// space.
    /// </summary>
    public static List<PlayerAttribute> readPlayerAttribute()
    {
        List<PlayerAttribute> list = new List<PlayerAttribute>();
        TextAsset textAsset = (TextAsset)Resources.Load("Player");
        string[] playerAttributes = textAsset.text.Split('\n');
        for (int i = 0; i < playerAttributes.Length; i++)
        {
            string[] attributes = playerAttributes[i].Split(' ');
            PlayerAttribute playerAttribute = new PlayerAttribute();
            // The || chain stops at the first failed parse, and any failed line, including an
            // empty one, discards everything read so far by returning null.
            if (!float.TryParse(attributes[0], NumberStyles.Float, CultureInfo.InvariantCulture, out playerAttribute.baseHealth) ||
                !float.TryParse(attributes[1], NumberStyles.Float, CultureInfo.InvariantCulture, out playerAttribute.healthUp) ||
                !float.TryParse(attributes[2], NumberStyles.Float, CultureInfo.InvariantCulture, out playerAttribute.damage) ||
                !float.TryParse(attributes[3], NumberStyles.Float, CultureInfo.InvariantCulture, out playerAttribute.damageUp) ||
                !float.TryParse(attributes[4], NumberStyles.Float, CultureInfo.InvariantCulture, out playerAttribute.speed) ||
                !float.TryParse(attributes[5], NumberStyles.Float, CultureInfo.InvariantCulture, out playerAttribute.healthRegenerateSpeed) ||
                !float.TryParse(attributes[6], NumberStyles.Float, CultureInfo.InvariantCulture, out playerAttribute.healthRegenerateCool) ||
                !float.TryParse(attributes[7], NumberStyles.Float, CultureInfo.InvariantCulture, out playerAttribute.weight)
                )
            {
                return null;
            }

            list.Add(playerAttribute);
        }
        return list;
    }

    /// <summary>
    /// Builds the asset name from a zero-based index: index 0 loads "StageEndless1" in endless
    /// mode, or "Stage001" otherwise (index 11 gives "Stage012"). Returns null if the asset is
    /// missing or any block is malformed.
    /// </summary>
    public static StageInfo readStageInfo(int index, bool isEndless)
    {
        string fileName = string.Empty;
        if (isEndless)
        {
            fileName += "StageEndless" + (index + 1).ToString();
        }
        else
        {
            fileName += "Stage" + (index + 1).ToString("D3");
        }
        string[] stageFileLines = null;
        TextAsset textAsset = (TextAsset)Resources.Load(fileName);
        if (textAsset == null)
        {
            return null;
        }
        stageFileLines = textAsset.text.Split('\n');
        // Every line is trimmed before comparison, which also removes a trailing '\r' from files
        // saved with CRLF endings.
        if (!stageFileLines[0].Trim().Equals("stage"))
        {
            return null;
        }
        StageInfo si = new StageInfo();

        // read StageType
        int line = 1;
        string token = stageFileLines[line].Trim();
        string[] kvToken = token.Split(' ');
        // The second line must be exactly "type <name>", with the name spelled as a StageType
        // member. Enum.IsDefined checks the exact, case-sensitive name, so the Parse below cannot
        // fail.
        if (kvToken.Length != 2 || !kvToken[0].Equals("type") || !Enum.IsDefined(typeof(StageType), kvToken[1]))
        {
            UnityEngine.Debug.Log(line);
            return null;
        }
        si.type = (StageType)Enum.Parse(typeof(StageType), kvToken[1]);
        line++;

        // The stage body must open with "{" on the third line.
        token = stageFileLines[line].Trim();
        if (!token.Equals("{"))
        {
            UnityEngine.Debug.Log(line);
            return null; //SyntaxException
        }
        line++;
        token = stageFileLines[line].Trim();
        // From here each optional block is tried in a fixed order: player, static, refresh, door,
        // boundary, enemy, limit, evaluate, bonus, money, strength. An absent block is skipped. A
        // block placed after one that comes later in this order matches none of the remaining
        // checks, so parsing ends there.
        if (token.Equals("player"))
        {
            line++;
            line = readPlayerPos(stageFileLines, line, si);
        }
        // Each helper returns -1 on a syntax error; checking after every block aborts the whole
        // stage instead of reading on from a bad index.
        if (line < 0)
        {
            return null;
        }
        token = stageFileLines[line].Trim();
        if (token.Equals("static"))
        {
            line++;
            line = readStaticObjects(stageFileLines, line, si);
        }
        if (line < 0)
        {
            return null;
        }
        token = stageFileLines[line].Trim();
        if (token.Equals("refresh"))
        {
            line++;
            line = readRefreshPos(stageFileLines, line, si);
        }
        if (line < 0)
        {
            return null;
        }
        token = stageFileLines[line].Trim();
        if (token.Equals("door"))
        {
            line++;
            line = readDoor(stageFileLines, line, si);
        }
        if (line < 0)
        {
            return null;
        }
        token = stageFileLines[line].Trim();
        if (token.Equals("boundary"))
        {
            line++;
            line = readBoundary(stageFileLines, line, si);
        }
        if (line < 0)
        {
            return null;
        }
        token = stageFileLines[line].Trim();
        if (token.Equals("enemy"))
        {
            line++;
            line = readEnemys(stageFileLines, line, si);
        }
        if (line < 0)
        {
            return null;
        }
        token = stageFileLines[line].Trim();
        if (token.Equals("limit"))
        {
            line++;
            line = readLimit(stageFileLines, line, si);
        }
        if (line < 0)
        {
            return null;
        }
        token = stageFileLines[line].Trim();
        if (token.Equals("evaluate"))
        {
            line++;
            line = readEvaluate(stageFileLines, line, si);
        }
        if (line < 0)
        {
            return null;
        }

        token = stageFileLines[line].Trim();
        if (token.Equals("bonus"))
        {
            line++;
            line = readBonus(stageFileLines, line, si);
        }
        if (line < 0)
        {
            return null;
        }

        token = stageFileLines[line].Trim();
        if (token.Equals("money"))
        {
            line++;
            line = readBonusMoney(stageFileLines, line, si);
        }
        if (line < 0)
        {
            return null;
        }

        token = stageFileLines[line].Trim();
        if (token.Equals("strength"))
        {
            line++;
            line = readAttributeIndex(stageFileLines, line, si);
        }
        if (line < 0)
        {
            return null;
        }

        // The stage's closing brace, and anything after the last recognised block, are not
        // checked.
        return si;
    }

    /// <summary>
    /// Single-value blocks take the form "{", one value line, "}". An empty "{" "}" pair leaves
    /// playerPos unset and returns the line after "}".
    /// </summary>
    private static int readPlayerPos(string[] stageFileLines, int line, StageInfo si)
    {
        string token = stageFileLines[line].Trim();
        if (!token.Equals("{"))
        {
            return -1; //SyntaxException
        }
        line++;
        token = stageFileLines[line].Trim();
        if (token.Equals("}"))
        {
            line++;
            return line;
        }
        si.playerPos = readVector(token);
        // Skips the value line and the line after it, which is taken to be the closing "}" without
        // a check.
        line += 2;
        return line;
    }
    /// <summary>
    /// Reads one static object per line until a line that is exactly "}", and returns the line
    /// after it; a single malformed line fails the whole block.
    /// </summary>
    private static int readStaticObjects(string[] stageFileLines, int line, StageInfo si)
    {
        List<StaticObject> staticObjects = new List<StaticObject>();
        string token = stageFileLines[line].Trim();
        if (!token.Equals("{"))
        {
            return -1; //SyntaxException
        }
        line++;
        token = stageFileLines[line].Trim();
        while (!token.Equals("}"))
        {
            StaticObject so = readSingleStaticObject(stageFileLines, line);
            if (so == null)
            {
                return -1;
            }
            staticObjects.Add(so);
            line++;
            token = stageFileLines[line].Trim();
        }
        si.staticObjects = staticObjects;
        line++;
        return line;
    }
    private static StaticObject readSingleStaticObject(string[] stageFileLines, int line)
    {
        // Expected form is "prefab,(x y z),(x y z),health", exactly four comma-separated fields;
        // the prefab name is kept as written, untrimmed.
        string[] tokens = stageFileLines[line].Trim().Split(',');
        if (tokens.Length != 4)
        {
            return null;
        }
        StaticObject so = new StaticObject();
        so.prefabName = tokens[0];
        so.position = readVector(tokens[1].Trim());
        // The second vector is read as Euler angles in degrees and turned into a rotation.
        so.rotation = Quaternion.Euler(readVector(tokens[2].Trim()));
        if (!float.TryParse(tokens[3], NumberStyles.Float, CultureInfo.InvariantCulture, out so.health))
        {
            // A missing or non-numeric health falls back to 100.
            so.health = 100.0f;
        }
        return so;
    }
    /// <summary>
    /// Parses "(x y z)"; e.g. "(1 2.5 -3)" gives (1, 2.5, -3). Parentheses are removed wherever
    /// they appear. Anything other than exactly three space-separated parts, such as input
    /// containing a double space, yields Vector3.zero.
    /// </summary>
    private static Vector3 readVector(string token)
    {
        token = token.Replace("(", string.Empty);
        token = token.Replace(")", string.Empty);
        string[] list = token.Split(' ');
        if (list.Length != 3)
        {
            return Vector3.zero;
        }
        float[] temp = new float[3];
        for (int i = 0; i < 3; i++)
        {
            // A single bad component becomes 0 while the others keep their values.
            if (!float.TryParse(list[i], NumberStyles.Float, CultureInfo.InvariantCulture, out temp[i]))
            {
                temp[i] = 0.0f;
            }
        }
        return new Vector3(temp[0], temp[1], temp[2]);
    }
    /// <summary>
    /// Each line up to "}" is one position; a bad line becomes Vector3.zero rather than failing the
    /// block.
    /// </summary>
    private static int readRefreshPos(string[] stageFileLines, int line, StageInfo si)
    {
        List<Vector3> refreshPos = new List<Vector3>();
        string token = stageFileLines[line].Trim();
        if (!token.Equals("{"))
        {
            return -1; //SyntaxException
        }
        line++;
        token = stageFileLines[line].Trim();
        while (!token.Equals("}"))
        {
            refreshPos.Add(readVector(token));
            line++;
            token = stageFileLines[line].Trim();
        }
        si.refreshPos = refreshPos;
        line++;
        return line;
    }
    /// <summary>
    /// Each line up to "}" is one round: time, refresh position index, then any number of amounts.
    /// For "12.5 2 3 0 1" the round gets time 12.5, freshPosIndex 2 and amounts [3, 0, 1].
    /// </summary>
    private static int readEnemys(string[] stageFileLines, int line, StageInfo si)
    {
        List<RoundEnemy> rounds = new List<RoundEnemy>();
        string token = stageFileLines[line].Trim();
        if (!token.Equals("{"))
        {
            return -1; //SyntaxException
        }
        line++;
        token = stageFileLines[line].Trim();
        while (!token.Equals("}"))
        {
            RoundEnemy roundEnemy = new RoundEnemy();
            roundEnemy.amount = new List<int>();
            string[] list = token.Split(' ');
            float time;
            // An unparsable time or index becomes 0. A line with fewer than two fields has no
            // list[1] and throws, and readStageInfo does not catch that.
            if (!float.TryParse(list[0], NumberStyles.Float, CultureInfo.InvariantCulture, out time))
            {
                time = 0.0f;
            }
            roundEnemy.time = time;
            int freshPosIndex;
            if (!int.TryParse(list[1], out freshPosIndex))
            {
                freshPosIndex = 0;
            }
            roundEnemy.freshPosIndex = freshPosIndex;
            for (int i = 2; i < list.Length; i++)
            {
                int amount;
                if (!int.TryParse(list[i], out amount))
                {
                    amount = 0;
                }
                roundEnemy.amount.Add(amount);
            }
            line++;
            token = stageFileLines[line].Trim();
            rounds.Add(roundEnemy);
        }
        si.rounds = rounds;
        line++;
        return line;
    }
    private static int readLimit(string[] stageFileLines, int line, StageInfo si)
    {
        string token = stageFileLines[line].Trim();
        if (!token.Equals("{"))
        {
            return -1; //SyntaxException
        }
        line++;
        token = stageFileLines[line].Trim();
        if (token.Equals("}"))
        {
            line++;
            return line;
        }
        int limit;
        // A non-numeric limit becomes 0 rather than failing the block.
        if (!int.TryParse(token, out limit))
        {
            limit = 0;
        }
        si.limit = limit;
        line += 2;
        return line;
    }
    /// <summary>
    /// Expects two lines of 0/1 flags, doors then stops, each converted to a bool array of the
    /// line's length; "1 0 1" gives {true, false, true}.
    /// </summary>
    private static int readDoor(string[] stageFileLines, int line, StageInfo si)
    {
        string token = stageFileLines[line].Trim();
        if (!token.Equals("{"))
        {
            return -1; //SyntaxException
        }
        line++;
        token = stageFileLines[line].Trim();
        if (token.Equals("}"))
        {
            line++;
            return -1;
        }
        string[] list = token.Split(' ');
        bool[] doors = new bool[list.Length];
        for (int i = 0; i < list.Length; i++)
        {
            int temp;
            // Any non-zero value is true, and a value that does not parse also counts as true
            // through the fallback of 1.
            if (!int.TryParse(list[i], out temp))
            {
                temp = 1;
            }
            if (temp == 0)
            {
                doors[i] = false;
            }
            else
            {
                doors[i] = true;
            }
        }
        si.doors = doors;
        line++;
        // The stops line must follow the doors line; reaching "}" here instead fails the block.
        token = stageFileLines[line].Trim();
        if (token.Equals("}"))
        {
            line++;
            return -1;
        }
        list = token.Split(' ');
        bool[] stops = new bool[list.Length];
        for (int i = 0; i < list.Length; i++)
        {
            int temp;
            if (!int.TryParse(list[i], out temp))
            {
                temp = 1;
            }
            if (temp == 0)
            {
                stops[i] = false;
            }
            else
            {
                stops[i] = true;
            }
        }
        si.stops = stops;
        // Skips the stops line and the closing "}", which is not checked.
        line += 2;
        return line;
    }
    /// <summary>
    /// Expects exactly four floats on one line. Any other count fails the stage, while a single
    /// non-numeric value only becomes 0.
    /// </summary>
    private static int readBoundary(string[] stageFileLines, int line, StageInfo si)
    {
        string token = stageFileLines[line].Trim();
        if (!token.Equals("{"))
        {
            return -1; //SyntaxException
        }
        line++;
        token = stageFileLines[line].Trim();
        if (token.Equals("}"))
        {
            line++;
            return line;
        }
        string[] list = token.Split(' ');
        if (list.Length != 4)
        {
            return -1; //SyntaxException
        }
        float[] boundary = new float[list.Length];
        for (int i = 0; i < list.Length; i++)
        {
            float temp;
            if (!float.TryParse(list[i], NumberStyles.Float, CultureInfo.InvariantCulture, out temp))
            {
                temp = 0.0f;
            }
            boundary[i] = temp;
        }
        si.boundary = boundary;
        line += 2;
        return line;
    }
    /// <summary>
    /// The evaluate, bonus, money and strength readers share one shape: an optional single line of
    /// space-separated integers, each unparsable one stored as 0. For example, "3 0 x 7" becomes
    /// [3, 0, 0, 7].
    /// </summary>
    private static int readEvaluate(string[] stageFileLines, int line, StageInfo si)
    {
        string token = stageFileLines[line].Trim();
        if (!token.Equals("{"))
        {
            return -1; //SyntaxException
        }
        line++;
        token = stageFileLines[line].Trim();
        if (token.Equals("}"))
        {
            line++;
            return line;
        }
        List<int> evaluate = new List<int>();

        string[] list = token.Split(' ');
        for(int i = 0; i < list.Length; ++i)
        {
            int temp;
            if (!int.TryParse(list[i], out temp))
            {
                temp = 0;
            }
            evaluate.Add(temp);
        }
        si.evaluate = evaluate;
        // Like the other single-line blocks, this skips the value line and the closing "}" without
        // checking it.
        line += 2;
        return line;
    }
    private static int readBonus(string[] stageFileLines, int line, StageInfo si)
    {
        string token = stageFileLines[line].Trim();
        if (!token.Equals("{"))
        {
            return -1; //SyntaxException
        }
        line++;
        token = stageFileLines[line].Trim();
        if (token.Equals("}"))
        {
            line++;
            return line;
        }
        List<int> bonus = new List<int>();

        string[] list = token.Split(' ');
        for (int i = 0; i < list.Length; ++i)
        {
            int temp;
            if (!int.TryParse(list[i], out temp))
            {
                temp = 0;
            }
            bonus.Add(temp);
        }
        si.bonus = bonus;
        line += 2;
        return line;
    }

    /// <summary>
    /// Filled from the block headed "money" and stored as si.bonusMoney.
    /// </summary>
    private static int readBonusMoney(string[] stageFileLines, int line, StageInfo si)
    {
        string token = stageFileLines[line].Trim();
        if (!token.Equals("{"))
        {
            return -1; //SyntaxException
        }
        line++;
        token = stageFileLines[line].Trim();
        if (token.Equals("}"))
        {
            line++;
            return line;
        }
        List<int> bonusMoney = new List<int>();

        string[] list = token.Split(' ');
        for (int i = 0; i < list.Length; ++i)
        {
            int temp;
            if (!int.TryParse(list[i], out temp))
            {
                temp = 0;
            }
            bonusMoney.Add(temp);
        }
        si.bonusMoney = bonusMoney;
        line += 2;
        return line;
    }

    /// <summary>
    /// Filled from the block headed "strength" and stored as si.attributeIndex.
    /// </summary>
    private static int readAttributeIndex(string[] stageFileLines, int line, StageInfo si)
    {
        string token = stageFileLines[line].Trim();
        if (!token.Equals("{"))
        {
            return -1; //SyntaxException
        }
        line++;
        token = stageFileLines[line].Trim();
        if (token.Equals("}"))
        {
            line++;
            return line;
        }
        List<int> attributeIndex = new List<int>();

        string[] list = token.Split(' ');
        for (int i = 0; i < list.Length; ++i)
        {
            int temp;
            if (!int.TryParse(list[i], out temp))
            {
                temp = 0;
            }
            attributeIndex.Add(temp);
        }
        si.attributeIndex = attributeIndex;
        line += 2;
        return line;
    }

    /// <summary>
    /// The three public readers differ only in the asset they name; each appends to the caller's
    /// lists.
    /// </summary>
    public static void ReadCharacterLevelUpNeedMoney(List<List<int>> characterLevelUpNeedMoneyList, List<List<int>> characterLevelUpNeedJewel)
    {
        ReadLevelUpNeedMoney(characterLevelUpNeedMoneyList, characterLevelUpNeedJewel, "CharacterLevelUpNeedMoney");
    }

    public static void ReadGunLevelUpNeedMoney(List<List<int>> gunLevelUpNeedMoneyList, List<List<int>> gunLevelUpNeedJewel)
    {
        ReadLevelUpNeedMoney(gunLevelUpNeedMoneyList, gunLevelUpNeedJewel, "GunLevelUpNeedMoney");
    }

    public static void ReadMeleeLevelUpNeedMoney(List<List<int>> meleeLevelUpNeedMoneyList, List<List<int>> meleeLevelUpNeedJewel)
    {
        ReadLevelUpNeedMoney(meleeLevelUpNeedMoneyList, meleeLevelUpNeedJewel, "MeleeLevelUpNeedMoney");
    }

    /// <summary>
    /// Each line alternates jewel and money costs: tokens at even positions go to the jewel list,
    /// odd positions to the money list. "0 100 5 200" appends jewel [0, 5] and money [100, 200].
    /// One inner list per line is appended to the lists passed in, which are not cleared first.
    /// </summary>
    private static void ReadLevelUpNeedMoney(List<List<int>> levelUpNeedMoneyList, List<List<int>> levelUpNeedJewelList, string levelUpFile)
    {
        TextAsset textAsset = (TextAsset)Resources.Load(levelUpFile);
        string[] levelUpNeedMoneys = textAsset.text.Split('\n');
        int dataStartIndex = 0;
        for (int i = dataStartIndex; i < levelUpNeedMoneys.Length; i++)
        {
            List<int> needInfo = new List<int>();
            List<int> needJewel = new List<int>();

            string[] levelAndNeedMoney = levelUpNeedMoneys[i].Split(' ');
            for (int j = 0; j < levelAndNeedMoney.Length; j++)
            {
                int amount = 0;
                // The return value is ignored because int.TryParse already sets amount to 0 when
                // parsing fails.
                int.TryParse(levelAndNeedMoney[j], out amount);
                if (j % 2 == 0)
                {
                    needJewel.Add(amount);
                }
                else
                {
                    needInfo.Add(amount);
                }
            }
            levelUpNeedMoneyList.Add(needInfo);
            levelUpNeedJewelList.Add(needJewel);
        }
    }

    /// <summary>
    /// Returns one list of floats per line of the Difficulty asset, with no fixed length; values
    /// that don't parse are stored as 0 because TryParse writes 0 on failure.
    /// </summary>
    public static List<List<float>> ReadDifficulty()
    {
        List<List<float>> difficulty = new List<List<float>>();
        TextAsset textAsset = (TextAsset)Resources.Load("Difficulty");
        string[] diffSetting = textAsset.text.Split('\n');
        for (int i = 0; i < diffSetting.Length; i++)
        {
            string[] levelAndDiff = diffSetting[i].Split(' ');
            List<float> diffList = new List<float>();
            for (int j = 0; j < levelAndDiff.Length; j++)
            {
                float setting = 0.0f;
                float.TryParse(levelAndDiff[j], NumberStyles.Float, CultureInfo.InvariantCulture, out setting);
                diffList.Add(setting);
            }
            difficulty.Add(diffList);
        }
        return difficulty;
    }

    public static List<StringSegment> ReadBonusString()
    {
        List<StringSegment> bonusStringSegments = new List<StringSegment>();
        TextAsset textAsset = (TextAsset)Resources.Load("Bonus");
        string[] bonus = textAsset.text.Split('\n');
        for (int i = 0; i < bonus.Length; i++)
        {
            // Only the first two comma-separated fields are kept; a line without a comma has no
            // second field and throws.
            string[] levelAndMore = bonus[i].Split(',');
            StringSegment ss = new StringSegment();
            ss.first = levelAndMore[0];
            ss.second = levelAndMore[1];

            bonusStringSegments.Add(ss);
        }
        return bonusStringSegments;
    }

    public static List<List<int>> ReadEndlessEnemy(int index)
    {
        List<List<int>> enemeyPercentageList = new List<List<int>>();
        // Unlike readStageInfo, the index is used as given: index 1 loads "EndlessEnemy1".
        TextAsset textAsset = (TextAsset)Resources.Load("EndlessEnemy" + index.ToString());
        string[] enemeys = textAsset.text.Split('\n');
        for (int i = 0; i < enemeys.Length; i++)
        {
            string[] enemey = enemeys[i].Split(' ');
            List<int> enemeyPercentage = new List<int>();
            for (int j = 0; j < enemey.Length; j++)
            {
                int percentage = 0;
                // A failed parse stores 0, since TryParse writes 0 to its out argument.
                int.TryParse(enemey[j], out percentage);
                enemeyPercentage.Add(percentage);
            }
            enemeyPercentageList.Add(enemeyPercentage);
        }
        return enemeyPercentageList;
    }

    /// <summary>
    /// Each line must have exactly five space-separated fields: time, rounds per wave, range, bonus
    /// and wave difficulty. A line with any other count, including an empty trailing line, makes
    /// the whole result null.
    /// </summary>
    public static List<EndlessRound> ReadEndlessRound(int index)
    {
        List<EndlessRound> rounds = new List<EndlessRound>();
        TextAsset textAsset = (TextAsset)Resources.Load("EndlessRound" + index.ToString());
        string[] round = textAsset.text.Split('\n');
        for (int i = 0; i < round.Length; i++)
        {
            string[] items = round[i].Split(' ');
            if (items.Length != 5)
            {
                return null;
            }
            EndlessRound er = new EndlessRound();
            float time = 10.0f;
            // The default is assigned again inside the branch because TryParse overwrites its out
            // argument with 0 on failure; without it a bad time would be 0 instead of 10. The same
            // pattern gives 4, 5 and 10 for the next three fields.
            if (!float.TryParse(items[0], NumberStyles.Float, CultureInfo.InvariantCulture, out time))
            {
                time = 10.0f;
            }
            er.time = time;

            int roundPerWave = 4;
            if (!int.TryParse(items[1], out roundPerWave))
            {
                roundPerWave = 4;
            }
            er.roundsPerWave = roundPerWave;

            int range = 5;
            if (!int.TryParse(items[2], out range))
            {
                range = 5;
            }
            er.range = range;

            int bonus = 10;
            if (!int.TryParse(items[3], out bonus))
            {
                bonus = 10;
            }
            er.bonus = bonus;

            int waveDifficulty = 0;
            // Wave difficulty has no separate fallback, so a bad value becomes 0.
            int.TryParse(items[4], out waveDifficulty);
            er.waveDifficulty = waveDifficulty;

            rounds.Add(er);
        }
        return rounds;
    }
}
