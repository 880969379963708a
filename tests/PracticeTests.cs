/*
 * Plays practice mode through a Session. StartPractice can edit the live save data, then opens the
 * stage page of style 0 and starts a chosen group. TapStage taps through one stage and waits for
 * the next, so tests can step through stages one after another. The checks cover stage and style
 * unlocks, medal rounds, the two ways to fail back to the stage page, and the interstitial count.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PracticeTests
{
    private static bool KeyReady()
    {
        // A box is ready when a Key is active and its O_KeyBox component is enabled.
        return Engine.Objects.Any(go => go.name == "Key" && go.activeInHierarchy && go.GetComponent<O_KeyBox>().enabled);
    }

    // Waits for the stage's boxes, then taps the current key box, once it is on screen, until
    // none is left to tap.
    private static int TapStage(Session game)
    {
        // Waits up to 20 s for the stage's boxes to appear.
        for (int i = 0; i < 200 && !KeyReady(); i++) game.Wait(0.1f);
        int taps = 0;
        while (KeyReady())
        {
            string said = game.Do("tap Key", "wait 0.05");
            // Taps on a box still above the screen are neither counted nor treated as errors. The
            // loop just tries again after the 0.05 s wait.
            if (said == "Key is off screen\n") continue;
            Assert.Equal("", said);
            taps++;
        }
        // Waits for the next stage's boxes, so the caller's next step sees the following stage,
        // not the one just cleared.
        for (int i = 0; i < 200 && !KeyReady(); i++) game.Wait(0.1f);
        return taps;
    }

    private static Session StartPractice(int group = 0, System.Action<M_DataManager.DBData> save = null)
    {
        Session game = new Session();
        // The save callback runs before any click, so the stage page reads the edited data.
        save?.Invoke(M_DataManager.Instance.dbData);
        game.Do("click ClickPage 2", "wait 0.5", "click ClickSelectMartial 0", "wait 0.5", "click ClickSelectFirstLevel " + group, "click ClickStartPractice", "wait 1");
        return game;
    }

    [Fact]
    public void ARunClearsEachStageThenTheStyleThenMedalRounds()
    {
        // Group 4 opens with the first stage of group 3; clearing the style takes every group's last.
        using (Session game = StartPractice(4, data =>
        {
            // Only group 3's first stage and the last stage of groups 0 to 3 are opened; group 4
            // is where the run starts.
            data.isOpenLevel[0, 3, 0] = true;
            for (int group = 0; group < 4; group++) data.isOpenLevel[0, group, 2] = true;
        }))
        {
            Assert.Equal("InGame", Engine.sceneName);

            // One tap per entry of this group's key list.
            Assert.Equal(SettingVar.keyLevelList[0][4].Length, TapStage(game));
            Assert.True(game.Data.isOpenLevel[0, 4, 0]);
            Assert.False(game.Data.isOpenLevel[0, 4, 1]);
            // The next stage's second box starts above the screen.
            Assert.Equal("Key is off screen\n", game.Do("tap Key", "tap Key"));
            TapStage(game);
            Assert.True(game.Data.isOpenLevel[0, 4, 1]);
            Assert.False(game.Data.isClear[0]);
            TapStage(game);
            Assert.True(game.Data.isOpenLevel[0, 4, 2]);
            // Opening group 4's last stage, with every other group's last stage already open,
            // clears the style.
            Assert.True(game.Data.isClear[0]);
            Assert.Contains("GameService: unlock achievement achievement_martial_0", game.Log);
            Assert.Equal(0, game.Data.isClearGod[0, 4]);

            // Stages after the style clear are medal rounds, and each one raises the count by one.
            TapStage(game);
            Assert.Equal(1, game.Data.isClearGod[0, 4]);
            TapStage(game);
            Assert.Equal(2, game.Data.isClearGod[0, 4]);

            // Left to fall, the round ends back on the stage page.
            game.Wait(8f);
            Assert.Equal("Title", Engine.sceneName);
            Assert.Equal(540f, game.X("levelPanel"));
            Assert.Equal("8 / 15", game.Show("collectionStarText", "text"));
            Assert.Equal("2", game.Show("godLevel4", "text"));
        }
    }

    [Fact]
    public void ATapBesideTheCurrentBoxFailsBackToTheStagePage()
    {
        using (Session game = StartPractice())
        {
            // Before the first key is hit, a tap on the box is ignored.
            Assert.Equal("nothing takes a touch on KeyBox\n", game.Do("tap KeyBox"));
            game.Do("tap Key", "wait 0.05");
            Assert.NotEqual("(1, 1, 1)", game.Show("Background", "scale"));
            // After a hit, this tap fails the run, and the control panel then blocks further
            // touches.
            game.Do("tap KeyBox");
            Assert.Equal("gameControlPanel takes the touch\n", game.Do("tap KeyBox"));
            game.Wait(3f);
            Assert.Equal("Title", Engine.sceneName);
            Assert.Equal(540f, game.X("levelPanel"));
            // A failed run opens no stage.
            Assert.False(game.Data.isOpenLevel[0, 0, 0]);
        }
    }

    [Fact]
    public void ABoxLetFallPastTheLineFails()
    {
        using (Session game = StartPractice())
        {
            game.Do("tap Key", "wait 1.5");
            // The control panel drops out while the missed box falls.
            Assert.Equal("False", game.Show("gameControlPanel", "active"));
            game.Wait(1.5f);
            Assert.Equal("InGame", Engine.sceneName);
            Assert.Equal("True", game.Show("gameControlPanel", "active"));
            // The scene only changes to the title after the failure plays out.
            game.Wait(3f);
            Assert.Equal("Title", Engine.sceneName);
            Assert.Equal(540f, game.X("levelPanel"));
        }
    }

    [Fact]
    public void EverySeeAdCountthFailShowsAnInterstitialUnlessNoAdsWasBought()
    {
        using (Session game = new Session())
        {
            // Plays 2 × seeAdCount failed runs and buys no-ads from run seeAdCount + 1 on. Since
            // the log count only grows, it stays 0 up to seeAdCount - 1 and stays 1 from
            // seeAdCount on. For example, with seeAdCount 3, runs 1 and 2 show 0, run 3 shows 1,
            // and runs 4 to 6 stay at 1.
            for (int fail = 1; fail <= 2 * SettingVar.seeAdCount; fail++)
            {
                if (fail == SettingVar.seeAdCount + 1) M_DataManager.Instance.dbUser.isBuyNoAds = true;
                // The rate popup would block the clicks below when it appears.
                if (game.Show("ratePanel", "active") == "True") game.Do("click ClickRateNo", "wait 0.3");
                // Each pass starts a run, hits the first key and then taps beside it to fail.
                game.Do("click ClickPage 2", "wait 0.5", "click ClickSelectMartial 0", "wait 0.5", "click ClickStartPractice", "wait 1", "tap Key", "tap KeyBox", "wait 3");
                int shown = Regex.Matches(game.Log, "Ad: interstitial shown").Count;
                Assert.Equal(fail >= SettingVar.seeAdCount ? 1 : 0, shown);
            }
        }
    }

    [Fact]
    public void EscapeTogglesTheExitPopupInGame()
    {
        using (Session game = StartPractice())
        {
            game.Do("press Escape");
            Assert.Equal("True", game.Show("exitPanel", "active"));
            game.Do("click ClickExitYes", "wait 0.3");
            Assert.Equal("False", game.Show("exitPanel", "active"));
            // The second Escape closes the popup again.
            game.Do("press Escape", "press Escape", "wait 0.3");
            Assert.Equal("False", game.Show("exitPanel", "active"));
            game.Do("press Escape", "click ClickExitNo");
            Assert.True(Engine.quit);
        }
    }
}
