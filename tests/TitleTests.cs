/*
 * Tests the title scene of a fresh game per test: page sliding, the side menu, mute, style
 * unlocks, upgrades and their caps, the stage page, billing, outside links, the exit and rate
 * popups, and reading back the save files. Several tests write straight into M_DataManager's live
 * data and then switch pages so the page refreshes from it. They read the saved files back through
 * Data and User. A shown page sits at x = half.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TitleTests
{
    /// <summary>
    /// The x of a page that is in view; a page slid out to the left sits at -half.
    /// </summary>
    private const float half = 540f;

    [Fact]
    public void StartLoadsTitleWithANewSave()
    {
        using (Session game = new Session())
        {
            Assert.Contains("GameService: connect", game.Log);
            Assert.Equal(half, game.X("startPanel"));
            // On a new start the endless page sits out to the left.
            Assert.Equal(-half, game.X("infinityPanel"));
            Assert.Equal("True", game.Show("noAdsButton", "active"));
            M_DataManager.DBData data = game.Data;
            Assert.True(data.isOpen[0]);
            Assert.False(data.isOpen[1]);
            Assert.Equal(1, data.forceLevel);
            Assert.Equal(0, data.force);
            // isFirst starts at 1 and counts openings, which the rate popup test relies on.
            Assert.Equal(1, game.User.isFirst);
        }
    }

    [Fact]
    public void PagesSlideAndTheSideMenuOpensAndCloses()
    {
        using (Session game = new Session())
        {
            game.Do("click ClickPage 0");
            game.Wait(0.5f);
            Assert.Equal(half, game.X("infinityPanel"));
            // Level over cap: level 1 of a cap of 5 with no style cleared.
            Assert.Equal("1 / 5", game.Show("levelText", "text"));
            Assert.Equal("(1, 1, 1)", game.Show("upgradeButton", "scale"));
            Assert.Contains("Ad: banner shown", game.Log);

            game.Do("click ClickPage 1");
            game.Wait(0.5f);
            Assert.Equal(half, game.X("startPanel"));
            game.Do("click ClickHamButton");
            game.Wait(0.5f);
            // With the menu open, the mute button sits at x 980 with y scale 0.8. Closing the menu
            // squashes its y scale to 0.
            Assert.Equal(980f, game.X("muteButton"));
            Assert.Equal("(1, 0.8, 1)", game.Show("muteButton", "scale"));
            game.Do("click ClickHamButton");
            game.Wait(0.5f);
            Assert.Equal("(1, 0, 1)", game.Show("muteButton", "scale"));

            game.Do("click ClickPage 2");
            game.Wait(0.5f);
            Assert.Equal(half, game.X("martialPanel"));
            Assert.Equal("(1, 1, 1)", game.Show("martial14", "scale"));
            game.Do("click ClickPage 3");
            game.Wait(0.5f);
            Assert.Equal(half, game.X("levelPanel"));
            Assert.Equal("(0, 0, 0)", game.Show("martial14", "scale"));
            // This click prints nothing, so it is accepted.
            Assert.Equal("", game.Do("click ClickAnimationTitle 1"));
        }
    }

    [Fact]
    public void MuteIsSavedAndSurvivesARestart()
    {
        using (Session game = new Session())
        {
            // While the menu is closed the mute button is scaled to 0 and refuses clicks.
            Assert.Equal("muteButton is scaled to 0\n", game.Do("click ClickMute"));
            game.Do("click ClickHamButton", "wait 0.3", "click ClickMute");
            // Mute covers effect sounds like click but not the background music.
            Assert.True(M_SoundManager.Instance.click.mute);
            Assert.False(M_SoundManager.Instance.BGM.mute);
            Assert.Equal("muteSprite", game.Show("muteButton", "sprite"));
            Assert.True(game.User.isEffectMute);

            // The restart reads isEffectMute back from the save, so the effect sounds start muted.
            game.Restart();
            Assert.True(M_SoundManager.Instance.upgrade.mute);
            Assert.Equal("muteSprite", game.Show("muteButton", "sprite"));

            game.Do("click ClickHamButton", "wait 0.3", "click ClickMute");
            Assert.False(M_SoundManager.Instance.upgrade.mute);
            Assert.Equal("noMuteSprite", game.Show("muteButton", "sprite"));
            Assert.False(game.User.isEffectMute);
        }
    }

    [Fact]
    public void ALockedStyleUnlocksOnlyWhenForceCoversItsCost()
    {
        using (Session game = new Session())
        {
            game.Do("click ClickPage 2", "wait 0.5", "click ClickSelectMartial 1", "wait 0.3");
            Assert.Equal("True", game.Show("openPanel", "active"));
            // The style costs 100 force, so with 0 force the force button is off.
            Assert.Equal("100", game.Show("openForceText", "text"));
            Assert.Equal("$0.99", game.Show("openMoneyText", "text"));
            Assert.Equal("False", game.Show("openForceImage", "interactable"));
            Assert.Equal("openForceImage is not interactable\n", game.Do("click ClickOpenMartialYes"));
            // The open popup covers the other style buttons.
            Assert.Equal("martial0 lies under openPanel\n", game.Do("click ClickSelectMartial 0"));
            Assert.False(game.Data.isOpen[1]);
            game.Do("click ClickOpenMartialNo", "wait 0.3");
            Assert.Equal("False", game.Show("openPanel", "active"));

            // 130 force pays the 100, leaving 30.
            M_DataManager.Instance.dbData.force = 130;
            game.Do("click ClickSelectMartial 1", "wait 0.3");
            Assert.Equal("True", game.Show("openForceImage", "interactable"));
            game.Do("click ClickOpenMartialYes", "wait 0.3");
            Assert.True(game.Data.isOpen[1]);
            Assert.Equal(30, game.Data.force);
            Assert.Equal("30", game.Show("martialPanelForceText", "text"));
            Assert.Equal("False", game.Show("martialLock1", "active"));

            // Once opened, selecting the style goes straight to its stage page.
            game.Do("click ClickSelectMartial 1", "wait 0.5");
            Assert.Equal(half, game.X("levelPanel"));
            Assert.Equal("Karate", game.Show("selectMartialName", "text"));
        }
    }

    [Fact]
    public void UpgradeCostGrowsByLevelAndTheCapComesFromClearedStyles()
    {
        using (Session game = new Session())
        {
            // 260 force: the first upgrade costs 100, leaving 160, and the next costs 150, leaving
            // 10. That is too little for the following one.
            M_DataManager.Instance.dbData.force = 260;
            game.Do("click ClickPage 0", "wait 0.5");
            Assert.Equal("True", game.Show("upgradeButton", "interactable"));
            game.Do("click ClickUpgrade");
            Assert.Equal(2, game.Data.forceLevel);
            Assert.Equal(160, game.Data.force);
            Assert.Equal("150", game.Show("upgradeNowForceText", "text"));
            Assert.Equal("2 / 5", game.Show("levelText", "text"));
            Assert.Equal("True", game.Show("upgradeButton", "interactable"));
            game.Do("click ClickUpgrade");
            Assert.Equal(10, game.Data.force);
            Assert.Equal("False", game.Show("upgradeButton", "interactable"));
            Assert.Equal("upgradeButton is not interactable\n", game.Do("click ClickUpgrade"));
            Assert.Equal(3, game.Data.forceLevel);

            // At the cap of 5 the force is no use until a style is cleared.
            M_DataManager.Instance.dbData.forceLevel = 5;
            M_DataManager.Instance.dbData.force = 10000;
            // Leaving the page and coming back refreshes its texts and buttons from the edited
            // data.
            game.Do("click ClickPage 1", "wait 0.5", "click ClickPage 0", "wait 0.5");
            Assert.Equal("False", game.Show("upgradeButton", "interactable"));
            M_DataManager.Instance.dbData.isClear[0] = true;
            M_DataManager.Instance.dbData.isClear[2] = true;
            game.Do("click ClickPage 1", "wait 0.5", "click ClickPage 0", "wait 0.5");
            // Clearing styles 0 and 2 raises the cap from 5 to 18.
            Assert.Equal("5 / 18", game.Show("levelText", "text"));
            Assert.Equal("True", game.Show("upgradeButton", "interactable"));
            // Collections follow each style's clear flag: style 2 is cleared, style 1 is not.
            Assert.Equal("True", game.Show("collection2", "active"));
            Assert.Equal("False", game.Show("collection1", "active"));

            for (int i = 0; i < SettingVar.martialCount; i++) M_DataManager.Instance.dbData.isClear[i] = true;
            // With every style cleared the cap is 110; at that level the cost reads "max" and
            // upgrading is off.
            M_DataManager.Instance.dbData.forceLevel = 110;
            game.Do("click ClickPage 1", "wait 0.5", "click ClickPage 0", "wait 0.5");
            Assert.Equal("110 / 110", game.Show("levelText", "text"));
            Assert.Equal("max", game.Show("upgradeNowForceText", "text"));
            Assert.Equal("False", game.Show("upgradeButton", "interactable"));
        }
    }

    [Fact]
    public void StagePageShowsOpenStagesGroupsGodClearsAndStars()
    {
        using (Session game = new Session())
        {
            M_DataManager.DBData data = M_DataManager.Instance.dbData;
            // Opens two stages of group 0 and the first stage of group 1, and gives group 0 two
            // medal clears.
            data.isOpenLevel[0, 0, 0] = data.isOpenLevel[0, 0, 1] = data.isOpenLevel[0, 1, 0] = true;
            data.isClearGod[0, 0] = 2;
            game.Do("click ClickPage 2", "wait 0.5", "click ClickSelectMartial 0", "wait 0.5");
            Assert.Equal("3 / 15", game.Show("collectionStarText", "text"));
            Assert.Equal("True", game.Show("practiceStart1", "interactable"));
            Assert.Equal("True", game.Show("practiceStart2", "interactable"));
            Assert.Equal("False", game.Show("practiceStart3", "interactable"));
            Assert.Equal("True", game.Show("godLevel0", "active"));
            Assert.Equal("2", game.Show("godLevel0", "text"));
            Assert.Equal("False", game.Show("godLevel1", "active"));
            Assert.Equal("0.4", game.Show("level0_2", "alpha"));
            Assert.Equal("0.1", game.Show("level1_1", "alpha"));

            // A locked group refuses selection.
            Assert.Equal("practiceStart3 is not interactable\n", game.Do("click ClickSelectFirstLevel 3"));
            // The chosen group and stage are kept on M_GameManager for the next run.
            game.Do("click ClickSelectFirstLevel 1", "click ClickSelectSecondLevel 2");
            Assert.Equal(1, M_GameManager.Instance.nowFirstLevel);
            Assert.Equal(2, M_GameManager.Instance.nowSecondLevel);
        }
    }

    [Fact]
    public void BillingAnswersUnpaidAndAPaidProductUnlocks()
    {
        using (Session game = new Session())
        {
            // With nothing marked paid, both purchases log "not paid" and change no save.
            game.Do("click ClickBuyNoAds", "click ClickRestore", "click ClickPage 2", "wait 0.5", "click ClickSelectMartial 3", "wait 0.3", "click ClickOpenMartialYesInApp");
            Assert.Contains("Billing: purchase no_ads not paid", game.Log);
            Assert.Contains("Billing: purchase martial_3 not paid", game.Log);
            Assert.False(game.Data.isOpen[3]);
            Assert.False(game.User.isBuyNoAds);
            Assert.Equal("True", game.Show("noAdsButton", "active"));

            // Marks products paid in the billing client, so the next purchase of them goes
            // through.
            UM_InAppPurchaseManager.Client.MarkPaidForTest("martial_3");
            UM_InAppPurchaseManager.Client.MarkPaidForTest("no_ads");
            game.Do("wait 0.3", "click ClickSelectMartial 3", "wait 0.3", "click ClickOpenMartialYesInApp", "wait 0.3", "click ClickPage 1", "wait 0.5", "click ClickBuyNoAds");
            Assert.True(game.Data.isOpen[3]);
            Assert.Equal("False", game.Show("martialLock3", "active"));
            Assert.True(game.User.isBuyNoAds);
            Assert.Equal("False", game.Show("noAdsButton", "active"));
            Assert.Contains("Ad: banner hidden", game.Log);

            UM_InAppPurchaseManager.Client.MarkPaidForTest("martial_5");
            // Restore opens style 5, which was marked paid but never bought through its button.
            game.Do("click ClickRestore");
            Assert.True(game.Data.isOpen[5]);
        }
    }

    [Fact]
    public void LinksReachTheServiceShareAndUrlStandIns()
    {
        using (Session game = new Session())
        {
            // Each link button logs its call; the assertions below read only the log.
            game.Do("click ClickHamButton", "wait 0.3", "click ClickLeaderBoard", "click ClickAcheivement", "click ClickFaceBook", "click ClickRate");
            game.Do("click ClickPage 0", "wait 0.5", "click ClickShare");
            Assert.Contains("GameService: show leaderboards", game.Log);
            Assert.Contains("GameService: show achievements", game.Log);
            Assert.Contains("Share: screenshot shared", game.Log);
            Assert.Contains("OpenURL https://www.facebook.com/taltatix/", game.Log);
            Assert.Contains("OpenURL market://details?id=com.percent.gosu", game.Log);
        }
    }

    [Fact]
    public void EscapeTogglesTheExitPopupAndExitNoQuits()
    {
        using (Session game = new Session())
        {
            game.Do("press Escape");
            Assert.Equal("True", game.Show("exitPanel", "active"));
            // A second Escape closes the popup.
            game.Do("press Escape", "wait 0.3");
            Assert.Equal("False", game.Show("exitPanel", "active"));
            game.Do("press Escape", "click ClickExitYes", "wait 0.3");
            Assert.Equal("False", game.Show("exitPanel", "active"));
            // ClickExitYes only closes the popup; ClickExitNo quits.
            game.Do("press Escape", "click ClickExitNo");
            Assert.True(Engine.quit);
        }
    }

    [Fact]
    public void RatePopupShowsOnlyOnTheRateCountthOpening()
    {
        using (Session game = new Session())
        {
            // Restarts rateCount - 1 times, so the popup first shows on opening number rateCount.
            for (int opening = 1; opening < SettingVar.rateCount; opening++)
            {
                Assert.Equal("False", game.Show("ratePanel", "active"));
                game.Restart();
            }
            Assert.Equal("True", game.Show("ratePanel", "active"));
            // The rate popup blocks the title buttons under it.
            Assert.Equal("titleInfinityButton lies under ratePanel\n", game.Do("click ClickPage 0"));
            game.Do("click ClickRateNo", "wait 0.3");
            Assert.Equal("False", game.Show("ratePanel", "active"));
            game.Restart();
            Assert.Equal("False", game.Show("ratePanel", "active"));
            // One more restart after the popup: the counter is past rateCount and the popup stays
            // hidden.
            Assert.Equal(SettingVar.rateCount + 1, game.User.isFirst);
            Assert.Equal("rateYesButton is not active\n", game.Do("click ClickRateYes"));

            // Saved one opening short of the count, the next start shows it again.
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_FIRST, M_GameManager.Instance, SettingVar.rateCount - 1);
            // Sets the saved opening count to rateCount - 1. This restart raises it to rateCount,
            // so the popup shows again.
            game.Restart();
            // Rate yes opens the store page and then quits.
            game.Do("click ClickRateYes");
            Assert.Contains("OpenURL market://details?id=com.percent.gosu", game.Log);
            Assert.True(Engine.quit);
        }
    }

    [Fact]
    public void EmptySaveFilesStartANewSaveAndSavesAreReadBack()
    {
        using (Session game = new Session(folder =>
        {
            // Zero-length save files must not stop the start; a new save replaces them.
            File.WriteAllBytes(Path.Combine(folder, "playerData.dat"), new byte[0]);
            File.WriteAllBytes(Path.Combine(folder, "playerUser.dat"), new byte[0]);
        }))
        {
            Assert.True(game.Data.isOpen[0]);
            Assert.Equal(1, game.Data.forceLevel);
            Assert.False(game.User.isBuyNoAds);
            Assert.Equal("True", game.Show("noAdsButton", "active"));

            // What the events save is what the next start reads.
            M_DataManager.DBData data = game.Data;
            data.force = 77;
            // DATA_SAVE writes the DBData passed as its parameter, and BUY_NO_ADS writes the
            // no-ads purchase.
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.DATA_SAVE, M_GameManager.Instance, data);
            M_EventManager.Instance.PostNotification(NorvelixLibrary.EnumList.EVENT_TYPE.BUY_NO_ADS, M_GameManager.Instance, true);
            game.Restart();
            game.Do("click ClickPage 0", "wait 0.5");
            Assert.Equal("77", game.Show("nowForceText", "text"));
            Assert.Equal("False", game.Show("noAdsButton", "active"));
        }

        // A user save cut short, and a data file holding a user save, start a new save too.
        using (Session game = new Session(folder =>
        {
            MemoryStream user = new MemoryStream();
            // A DBUser serialized in full goes into the data file, and only its first 50 bytes go
            // into the user file.
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(user, new M_DataManager.DBUser { isBuyNoAds = true });
            File.WriteAllBytes(Path.Combine(folder, "playerData.dat"), user.ToArray());
            File.WriteAllBytes(Path.Combine(folder, "playerUser.dat"), user.ToArray()[..50]);
        }))
        {
            Assert.True(game.Data.isOpen[0]);
            Assert.False(game.User.isBuyNoAds);
            game.Do("click ClickPage 0", "wait 0.5");
            // Force 0 shows that a new save replaced both files.
            Assert.Equal("0", game.Show("nowForceText", "text"));
        }
    }
}
