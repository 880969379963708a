/// <summary>
/// The game's tuning values.
/// </summary>
public static class SettingVar
{
	public class Martial
	{
		public string martialName;
		public int openForce;
		public string openMoney;
		public bool isMartial;

		public Martial(string martialName, int openForce, string openMoney, bool isMartial)
		{
			this.martialName = martialName;
			this.openForce = openForce;
			this.openMoney = openMoney;
			this.isMartial = isMartial;
		}
	}

	// Styles
	public const int martialCount = 15;

	public static readonly Martial[] martialList =
	{
		new Martial("Taekwondo", 0, "$0.99", true),
		new Martial("Karate", 100, "$0.99", true),
		new Martial("Boxing", 200, "$0.99", false),
		new Martial("Judo", 300, "$0.99", true),
		new Martial("Kung Fu", 400, "$0.99", true),
		new Martial("Muay Thai", 500, "$1.99", true),
		new Martial("Capoeira", 600, "$1.99", false),
		new Martial("Wrestling", 700, "$1.99", false),
		new Martial("Jiu-Jitsu", 800, "$1.99", true),
		new Martial("Sumo", 900, "$1.99", false),
		new Martial("Fencing", 1000, "$2.99", false),
		new Martial("Kendo", 1100, "$2.99", true),
		new Martial("Hapkido", 1200, "$2.99", true),
		new Martial("Aikido", 1300, "$2.99", true),
		new Martial("Sambo", 1400, "$2.99", true),
	};

	// Seconds of each style's finishing move.
	public static readonly float[] finalAnimationTime =
	{
		2f, 2f, 2f, 2f, 2f, 2.5f, 2.5f, 2.5f, 2.5f, 2.5f, 3f, 3f, 3f, 3f, 3f,
	};

	// Force level: the cap is 5 plus this much for each cleared style, 110 with all of them.
	public const int martialMaxLevelUp = 8;
	public const int noMartialMaxLevelUp = 5;
	public const int firstExp = 100;
	public const int plusExp = 50;

	// Practice stages: 5 groups of 3 stages.
	public const int firstLevelCount = 5;
	public const int secondLevelCount = 3;
	public const int allLevelCount = firstLevelCount * secondLevelCount;

	// Stage scroll speeds; the last entry is what each endless medal round adds.
	public static readonly float[] levelSpeed = { 500f, 650f, 800f, 50f };

	// Key lanes of each group, turned one lane further for each style.
	private static readonly int[][] keyLevelBase =
	{
		new int[] { 0, 1, 2, 3, 2, 1 },
		new int[] { 0, 2, 1, 3, 0, 3, 1 },
		new int[] { 1, 1, 2, 2, 3, 0, 3, 0 },
		new int[] { 0, 3, 1, 2, 0, 3, 2, 1, 0 },
		new int[] { 2, 0, 3, 1, 2, 0, 1, 3, 2, 0 },
	};

	public static readonly int[][][] keyLevelList = MakeKeyLevelList();

	private static int[][][] MakeKeyLevelList()
	{
		int[][][] list = new int[martialCount][][];
		for (int m = 0; m < martialCount; m++)
		{
			list[m] = new int[firstLevelCount][];
			for (int g = 0; g < firstLevelCount; g++)
			{
				list[m][g] = new int[keyLevelBase[g].Length];
				for (int i = 0; i < keyLevelBase[g].Length; i++)
				{
					list[m][g][i] = (keyLevelBase[g][i] + m) % 4;
				}
			}
		}
		return list;
	}

	// Key boxes
	public const int keyBoxCount = 4;
	public const float keyBoxWidth = 200f;
	public const float keyBoxWidthGap = 200f;
	public const float keyBoxHeight = 250f;
	public const float keyBoxHeightReal = 230f;
	public const float keyBoxHeightGap = 250f;
	public const float keyBoxHeightToBottom = 100f;
	public const int firstShowKeyBoxCountPractice = 5;

	// Endless run
	public const int infinityCreateCount = 10;
	public const float firstGaugeReduceSpeed = 0.1f;
	public const float gaugeHealSpeed = 0.05f;
	public const float gaugeFalseSpeed = 0.1f;
	public const int feverCombo = 20;
	public const float feverGaugeReduceSpeed = 0.25f;
	public const int feverChangeKeyBoxCount = 5;
	public const int hideInSuperCount = 5;

	// Chance of a super key by the count of cleared styles.
	public static readonly float[] collectionProb =
	{
		0f, 0.05f, 0.1f, 0.15f, 0.2f, 0.25f, 0.3f, 0.35f, 0.4f, 0.45f, 0.5f, 0.55f, 0.6f, 0.65f, 0.7f, 0.75f,
	};

	// Camera and background
	public const float finishCameraSize = 4f;
	public const float firstPlayerSize = 1.5f;
	public const float finishBackSize = 1.3f;
	public const float finishBackShake = 0.5f;
	public const float firstBackSize = 1f;
	public const float shakeBackSize = 1.05f;
	public const float shakeBackPower = 0.2f;

	// Popups
	public const int rateCount = 3;
	public const int seeAdCount = 3;
}
