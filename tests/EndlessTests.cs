/*
 * Drives the endless mode through a Session and checks it from outside. StartEndless writes the
 * first style's clear flag and the force level into the live save data, can seed Unity's Random,
 * and clicks from the endless page into a run. Hit taps whichever lane is active and retries while
 * a panel blocks the touch, so a run can be played through fevers and super moves. PlayToGameOver
 * then waits for the game-over panel. Assertions read on-screen parts with Show and the saved
 * files with Data and User.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class EndlessTests
{
    /// <summary>
    /// The save data is edited before the clicks so that the run reads it. A seed of 0 skips
    /// seeding, so 0 itself cannot be used as a seed.
    /// </summary>
    private static Session StartEndless(bool clearFirstStyle = false, int seed = 0, int level = 1)
    {
        Session game = new Session();
        M_DataManager.Instance.dbData.isClear[0] = clearFirstStyle;
        M_DataManager.Instance.dbData.forceLevel = level;
        if (seed != 0) Random.InitState(seed);
        // Page 0 is the endless page. The waits let its slide and the scene change finish before
        // the first tap.
        game.Do("click ClickPage 0", "wait 0.5", "click ClickStartInfinity", "wait 1");
        return game;
    }

    /// <summary>
    /// Returns the lane with the lowest index from 0 to keyBoxCount - 1 that exists in the scene,
    /// or null if none does.
    /// </summary>
    private static string ActiveLane()
    {
        for (int i = 0; i < SettingVar.keyBoxCount; i++)
        {
            if (GameObject.Find("Lane" + i) != null) return "Lane" + i;
        }
        return null;
    }

    private static int Force(Session game)
    {
        // Parses the in-game force text, so it throws if the text is not an integer.
        return int.Parse(game.Show("infinityInGameForceText", "text"));
    }

    // Hits the next lane, waiting while a panel takes the touch (a fever or super move playing).
    private static void Hit(Session game, int times)
    {
        for (int i = 0; i < times; i++)
        {
            string said = game.Do("tap " + ActiveLane());
            // Retries up to 100 times, 0.1 s apart, looking up the lane again each time because
            // the active lane moves. If the touch is still blocked after that, or any other
            // message comes back, the assertion below fails.
            for (int tries = 0; said == "gameControlPanel takes the touch\n" && tries < 100; tries++) said = game.Do("wait 0.1", "tap " + ActiveLane());
            Assert.Equal("", said);
            game.Wait(0.1f);
        }
    }

    private static void PlayToGameOver(Session game, int hits)
    {
        Hit(game, hits);
        // Polls for up to 600 × 0.1 s = 60 s of game time. It does not assert that the panel
        // appeared; the caller's later checks catch that.
        for (int i = 0; i < 600 && game.Show("gameOverPanel", "active") != "True"; i++) game.Wait(0.1f);
        game.Wait(0.5f);
    }

    [Fact]
    public void HitsScoreAndGameOverSavesForceAndBestAndSubmitsTheScore()
    {
        using (Session game = StartEndless())
        {
            Assert.Equal("Lane0", ActiveLane());
            Hit(game, 5);
            // At force level 1 each hit adds one force.
            Assert.Equal(5, Force(game));
            Assert.Equal("5 COMBO !", game.Show("infinityInGameComboText", "text"));
            Assert.NotEqual("(1, 1, 1)", game.Show("Background", "scale"));
            game.Wait(0.3f);
            // The key panel has moved down one box gap per hit, so its y is -5 × keyBoxHeightGap.
            // This is an exact float comparison.
            Assert.Equal(-5 * SettingVar.keyBoxHeightGap, float.Parse(game.Show("keyPanel", "position").Trim('(').Split(',')[1]));
            // Hits 0.1 s apart cut each 0.2 s shake short; the background still settles back.
            game.Wait(0.5f);
            Assert.Equal("(0, 0, 0)", game.Show("Background", "position"));
            Assert.Equal("(1, 1, 1)", game.Show("Background", "scale"));

            // Well past the pool's 30 boxes, through a fever.
            PlayToGameOver(game, 45);
            Assert.Equal("50", game.Show("infinityClearForceText", "text"));
            Assert.Equal(50, game.Data.force);
            Assert.Equal(50, game.User.bestForce);
            Assert.Contains("GameService: submit score 50 to leaderboard_score", game.Log);
            Assert.Equal(2, Regex.Matches(game.Log, "Ad: banner shown").Count);
            Assert.Equal("(1, 1, 1)", game.Show("gameOverBestText", "scale"));
        }
    }

    [Fact]
    public void AMissCostsGaugeAndCombo()
    {
        using (Session game = StartEndless())
        {
            Hit(game, 3);
            float gauge = float.Parse(game.Show("gaugeFront", "fill"));
            game.Do("tap InfinityKeyPanel");
            // Tapping the key panel instead of a lane is a miss. The fill must drop by
            // gaugeFalseSpeed, with a margin of 0.01 below and 0.001 above.
            Assert.InRange(float.Parse(game.Show("gaugeFront", "fill")), gauge - SettingVar.gaugeFalseSpeed - 0.01f, gauge - SettingVar.gaugeFalseSpeed + 0.001f);
            // Looks for the bare word "hidden" in the full show output, which Session.Show cannot
            // return because it only reads named part=value pairs.
            Assert.Equal("hidden", Regex.Match(Host.Show("infinityInGameComboText"), "hidden").Value);
            // The miss keeps the force at 3 but restarts the combo, so the next hit shows 1.
            Assert.Equal(3, Force(game));
            Hit(game, 1);
            Assert.Equal("1 COMBO !", game.Show("infinityInGameComboText", "text"));
        }
    }

    // The enemies the creator keeps to send back when a fever ends.
    private static int KeptForFeverEnd()
    {
        // Reads the creator's private feverEnemyList by reflection. This throws if the field is
        // renamed, if its value is not an IList, or if no O_EnemyCreator object exists.
        object list = typeof(O_EnemyCreator).GetField("feverEnemyList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(GameObject.Find("O_EnemyCreator").GetComponent<O_EnemyCreator>());
        return ((System.Collections.IList)list).Count;
    }

    [Fact]
    public void FeverComboHitsStartAFeverThatEnds()
    {
        using (Session game = StartEndless())
        {
            // One hit short of feverCombo: no enemies are kept yet and the fever image is off.
            Hit(game, SettingVar.feverCombo - 1);
            Assert.Equal(0, KeptForFeverEnd());
            Assert.Equal("False", game.Show("FeverPowerImage", "active"));
            Hit(game, 1);
            game.Wait(1f);
            Assert.Equal("True", game.Show("FeverPowerImage", "active"));
            // During the fever the active lane sits at x = 0.
            Assert.Equal(0f, game.X(ActiveLane()));

            Hit(game, 3);
            // Hits during the fever still add one force each.
            Assert.Equal(SettingVar.feverCombo + 3, Force(game));
            // Six seconds outlasts the fever.
            game.Wait(6f);
            Assert.Equal("(0, 0, 0)", game.Show("FeverPowerImage", "scale"));
            string lane = ActiveLane();
            // lane[4] is the digit after "Lane", so the lane returns to its index times
            // keyBoxWidthGap. For example, Lane2 sits at 2 × gap. This only works for single-digit
            // indices.
            Assert.Equal(SettingVar.keyBoxWidthGap * (lane[4] - '0'), game.X(lane));
            Assert.Equal(1f, Time.timeScale);

            // After the fever the next enemy waits at the player, and the next hit knocks it back.
            Assert.Equal("True", game.Show("Enemy", "active"));
            Assert.Equal("(0, -3, -2.5)", game.Show("Enemy", "position"));
            Hit(game, 1);
            game.Wait(1.1f);
            Assert.Equal("(0, -3, -2.5)", game.Show("Enemy", "position"));
            Assert.Single(Engine.Objects, go => go.name == "Enemy" && go.activeInHierarchy);
            Assert.Equal(0, KeptForFeverEnd());
        }
    }

    /// <summary>
    /// Counts active objects with the given name that pass the filter.
    /// </summary>
    private static int Count(string name, System.Func<GameObject, bool> which)
    {
        return System.Linq.Enumerable.Count(Engine.Objects, go => go.name == name && go.activeInHierarchy && which(go));
    }

    private static int HiddenKeys()
    {
        // A key whose Image alpha is 0 counts as hidden by the super move.
        return Count("Key", go => go.GetComponent<UnityEngine.UI.Image>().color.a == 0);
    }

    [Fact]
    public void ASuperKeyOfAClearedStylePlaysItsSuperMove()
    {
        // Seeded so that the opening keys hold a super key of the cleared style (the fifth).
        using (Session game = StartEndless(true, 34))
        {
            // The first four hits are ordinary and add one each.
            Hit(game, 4);
            Assert.Equal(4, Force(game));
            Hit(game, 1);
            game.Wait(0.2f);
            // Hitting the super key adds no force at once; the move takes over instead.
            Assert.Equal(4, Force(game));
            Assert.Equal("martialSprite_0", game.Show("superMartialObject", "sprite"));
            Assert.Equal(SettingVar.hideInSuperCount, HiddenKeys());
            Assert.Equal("gameControlPanel takes the touch\n", game.Do("tap " + ActiveLane()));

            // Each SUPER_PASS after the first sends one more enemy in and knocks it back.
            int mostEnemies = 0;
            // Samples the enemy count 40 times at 0.1 s intervals, about 4 s, and keeps the
            // highest count seen.
            for (int i = 0; i < 40; i++)
            {
                game.Wait(0.1f);
                mostEnemies = System.Math.Max(mostEnemies, Count("Enemy", go => true));
            }
            Assert.InRange(mostEnemies, 3, 7);
            // The super move adds 7 plus forceLevel / 10. At level 1 the integer division gives 0,
            // so the total is 4 + 7 = 11.
            Assert.Equal(4 + 7 + M_DataManager.Instance.dbData.forceLevel / 10, Force(game));
            Assert.Equal("False", game.Show("superMartialObject", "active"));
            Assert.Equal(0, HiddenKeys());
            game.Wait(1f);
            Assert.Equal(1, Count("Enemy", go => true));
            Assert.Equal("(0, -3, -2.5)", game.Show("Enemy", "position"));
            Hit(game, 1);
            // The next ordinary hit at level 1 adds 1, giving 12.
            Assert.Equal(4 + 7 + 1, Force(game));
        }

        // At level 60 the super hits come 2 s / 13 apart, closer than an enemy's 0.2 s dash; each
        // still knocks back its own enemy, and the next one waits at the player.
        using (Session game = StartEndless(true, 34, 60))
        {
            // The same seed, so the fifth hit is again the super key. At this level forceLevel /
            // 10 is 6, but force is not checked here.
            Hit(game, 5);
            game.Wait(5f);
            Assert.Equal(1, Count("Enemy", go => true));
            Assert.Equal("(0, -3, -2.5)", game.Show("Enemy", "position"));
        }
    }

    [Fact]
    public void TheVideoRewardAddsTheScoreAgain()
    {
        using (Session game = StartEndless())
        {
            // Before game over the video button refuses the click.
            Assert.Equal("videoButton is not active\n", game.Do("click ClickVideo"));
            PlayToGameOver(game, 4);
            Assert.Equal("gameOverPanel takes the touch\n", game.Do("tap " + ActiveLane()));
            // The reward can only come through the video, not from a direct click.
            Assert.Equal("no button does OnVideoReward\n", game.Do("click OnVideoReward"));
            game.Do("click ClickVideo");
            // After one click the button turns inactive, so the reward cannot be claimed twice.
            Assert.Equal("videoButton is not active\n", game.Do("click ClickVideo"));
            game.Wait(1f);
            Assert.Contains("Ad: rewarded video shown", game.Log);
            // The run's 4 force is added again, giving 8 in the save.
            Assert.Equal(8, game.Data.force);
            Assert.Equal("Title", Engine.sceneName);
            // 540 is the x of a shown page, so the endless page is in view.
            Assert.Equal(540f, game.X("infinityPanel"));
            Assert.Equal("8", game.Show("nowForceText", "text"));
        }
    }

    [Fact]
    public void AfterGameOverCreditsShowAndGoTitleReturnsToTheEndlessPage()
    {
        using (Session game = StartEndless())
        {
            PlayToGameOver(game, 3);
            // ClickCreditActive takes a true or false argument that shows or hides the credits.
            game.Do("click ClickCreditActive true");
            Assert.Equal("True", game.Show("creditPanel", "active"));
            game.Do("click ClickCreditActive false");
            Assert.Equal("False", game.Show("creditPanel", "active"));
            game.Do("click ClickGoTitle", "wait 1");
            Assert.Equal("Title", Engine.sceneName);
            Assert.Equal(540f, game.X("infinityPanel"));
            // The 3 from this run is both the saved force and the best.
            Assert.Equal("3", game.Show("nowForceText", "text"));
            Assert.Equal("3", game.Show("infinityPanelBestForceText", "text"));
        }
    }

    [Fact]
    public void EscapeTogglesTheExitPopupInTheEndlessRun()
    {
        using (Session game = StartEndless())
        {
            game.Do("press Escape");
            Assert.Equal("True", game.Show("exitPanel", "active"));
            Assert.Equal("exitPanel takes the touch\n", game.Do("tap " + ActiveLane()));
            // ClickExitYes only closes the popup and the run goes on.
            game.Do("click ClickExitYes", "wait 0.3");
            Assert.Equal("False", game.Show("exitPanel", "active"));
            // ClickExitNo is the button that quits.
            game.Do("press Escape", "click ClickExitNo");
            Assert.True(Engine.quit);
        }
    }
}
