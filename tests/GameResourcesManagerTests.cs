/*
 * Pins GameResourcesManager's behaviour by placing a manager with six templates in each test. The
 * tests then check resource events, saving and loading through PlayerPrefs, template purchase, the
 * continue cost and screen navigation. The constructor wipes the shared world first, and the tests
 * run one at a time because Engine and PlayerPrefs are static.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using net.priririx.llama;
using Xunit;

// The engine stand-in is one world shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameResourcesManagerTests
{
    public GameResourcesManagerTests()
    {
        // xUnit builds a new instance per test, so this runs before every test; without it,
        // objects, invokes and saved values from an earlier test would carry over.
        Engine.Reset();
        PlayerPrefs.DeleteAll();
    }

    // A manager placed in a scene, its templates set before Awake.
    private static GameResourcesManager Place()
    {
        // Six templates, Template0 to Template5, with codes code0 to code5; AddComponent sets them
        // before Awake.
        PlayerTemplate[] templates = Enumerable.Range(0, 6)
            .Select(i => new PlayerTemplate { Name = "Template" + i, CodeId = "code" + i }).ToArray();
        return new GameObject("Manager").AddComponent<GameResourcesManager>(("playerTemplates", templates));
    }

    [Fact]
    public void ResourcesRaiseTheirEventsAndBestScoreOnlyRises()
    {
        GameResourcesManager manager = Place();
        List<string> events = new List<string>();
        manager.OnChangeScore += value => events.Add("score " + value);
        manager.OnChangeDiamond += value => events.Add("diamond " + value);
        manager.OnChangeBestScore += value => events.Add("best " + value);

        manager.Score = 5;
        manager.Diamond = 7;
        manager.BestScore = 50;
        // This is lower than the best already held, so it is ignored and raises no event.
        manager.BestScore = 20;

        Assert.Equal(new[] { "score 5", "diamond 7", "best 50" }, events);
        Assert.Equal(50, manager.BestScore);
    }

    [Fact]
    public void SavedResourcesLoadIntoAFreshManager()
    {
        GameResourcesManager manager = Place();
        manager.BestScore = 300;
        manager.Diamond = 40;
        manager.IsNoAds = true;
        manager.IsSoundEnable = false;
        manager.BuyPlayerTemplate(3);
        manager.BuyPlayerTemplate(5);
        manager.SetCurrentPlayerTemplate(3);
        manager.SaveToPlayerPrefs();
        // Template 0 is saved as open without ever being bought.
        Assert.Equal("0,3,5", PlayerPrefs.GetString(GameResourcesManager.OPEN_TEMPLATES, null));

        // Reset drops the first manager but leaves PlayerPrefs, so the fresh manager can only get
        // the values below from what SaveToPlayerPrefs wrote.
        Engine.Reset();
        GameResourcesManager fresh = Place();

        Assert.Same(fresh, GameResourcesManager.Instance);
        Assert.Equal(300, fresh.BestScore);
        Assert.Equal(40, fresh.Diamond);
        Assert.True(fresh.IsNoAds);
        Assert.False(fresh.IsSoundEnable);
        // Never set, so this checks its default.
        Assert.True(fresh.IsMusicEnable);
        Assert.Equal(new[] { 0, 3, 5 }, fresh.GetOpenPlayerTemplates());
        Assert.Equal("Template3", fresh.CurrentPlayerTemplate.Name);
    }

    [Fact]
    public void TemplatesAreBoughtByIndexByCodeOrForDiamonds()
    {
        GameResourcesManager manager = Place();
        List<int> bought = new List<int>();
        manager.OnBuyPlayerTemplate += index => bought.Add(index);
        manager.SetCurrentPlayerTemplate(5);

        Assert.True(manager.BuyPlayerTemplate(1));
        Assert.True(manager.BuyPlayerTemplate("code2"));
        // An unknown code buys nothing and raises no event, which is why bought ends up as 1, 2,
        // 4.
        Assert.False(manager.BuyPlayerTemplate("unknown"));
        manager.Diamond = 30;
        // 31 exceeds the 30 diamonds held, so nothing is bought; the 30-diamond purchase then
        // leaves 0.
        Assert.False(manager.BuyPlayerTemplateForDiamond(4, 31));
        Assert.True(manager.BuyPlayerTemplateForDiamond(4, 30));

        Assert.Equal(0, manager.Diamond);
        Assert.Equal(new[] { 1, 2, 4 }, bought);
        Assert.Equal(new[] { 0, 1, 2, 4 }, manager.GetOpenPlayerTemplates());
        manager.SetCurrentPlayerTemplate(4);
        Assert.Same(manager.GetPlayerTemplateByIndex(4), manager.CurrentPlayerTemplate);
    }

    [Fact]
    public void ContinueCostDoublesUpToItsCap()
    {
        GameResourcesManager manager = Place();
        List<int> costs = new List<int>();
        for (int i = 0; i < 8; i++)
        {
            costs.Add(manager.DiamondCostForContinueGame);
            manager.IterateDiamondCostForContinueGame();
        }

        // The cost starts at 10 and doubles per call, but 640 is followed by the cap of 1000
        // rather than 1280, and it stays there.
        Assert.Equal(new[] { 10, 20, 40, 80, 160, 320, 640, 1000 }, costs);
        Assert.Equal(1000, manager.DiamondCostForContinueGame);
    }

    [Fact]
    public void BackNavigationFollowsTheScreensVisited()
    {
        GameResourcesManager manager = Place();

        manager.ChangeGameProcess(GameProcess.Menu);
        manager.ChangeGameProcess(GameProcess.Shop);
        manager.BackProcessFromStack();
        Assert.Equal(GameProcess.Menu, manager.Process);
        Assert.Equal(GameProcess.Shop, manager.LastGameProcess);

        manager.ChangeGameProcess(GameProcess.VkPanel);
        // Entering the same screen twice still needs only one back step to return to Menu.
        manager.ChangeGameProcess(GameProcess.VkPanel);
        manager.BackProcessFromStack();
        Assert.Equal(GameProcess.Menu, manager.Process);

        manager.ChangeGameProcess(GameProcess.Shop);
        manager.ChangeGameProcess(GameProcess.Loading);
        manager.ChangeGameProcess(GameProcess.Loading);
        // After repeated Loading, BackProcessLoader returns to Shop, the screen entered before it.
        manager.BackProcessLoader();
        Assert.Equal(GameProcess.Shop, manager.Process);
    }
}
