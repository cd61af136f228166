/*
 * Drives the example's VK settings scene through its named buttons and checks the panel's login
 * state, profile, group joining, back button, friend rows and rating rows. The constructor gives
 * each test a fresh engine, empty PlayerPrefs, cleared service data and a newly built scene, so no
 * login or membership carries over between tests. Tests read a null Find as an element the current
 * state does not show.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using net.priririx.llama;
using net.priririx.llama.GUI;
using net.priririx.llama.WWWRequest;
using Vk;
using Xunit;

// The settings screen and rows as the example's scene wires them.
public class VkTests
{
    /// <summary>
    /// Pages a group button opens once the player belongs to that group; tests compare them with
    /// Application.OpenedURLs.
    /// </summary>
    private const string OurGroupPage = "https://vk.com/club104124284";
    private const string VkGamePage = "https://vk.com/club78616012";

    /// <summary>
    /// Order matters: state is wiped before the scene is built, and one frame runs before any test
    /// reads a label.
    /// </summary>
    public VkTests()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        VkService.Clear();
        ExampleScene.Build();
        Engine.Run(Engine.FrameTime);
    }

    /// <summary>
    /// Reads the found Text without a null check, so a missing element throws; elements that may be
    /// absent are asserted with Find instead.
    /// </summary>
    private static string Label(string name)
    {
        return ExampleScene.Find<Text>(name).text;
    }

    private static void Click(string name)
    {
        Assert.True(ExampleScene.Click(name), name + " is not an active button");
    }

    [Fact]
    public void LoggedOutTheScreenOffersOnlyLogin()
    {
        Assert.NotNull(ExampleScene.Find<Button>("LoginButton"));
        Assert.Null(ExampleScene.Find<Text>("FirstName"));
        Assert.Null(ExampleScene.Find<Text>("Friend1FirstName"));
        Assert.Equal("Вступить", Label("OurGroupLabel"));
        Assert.Equal("Вступить", Label("VkGameGroupLabel"));

        // Logged out, neither group button does anything: no popup message appears and no page is
        // opened.
        Click("OurGroupButton");
        Click("VkGameGroupButton");

        Assert.Null(ExampleScene.Find<Text>("Message"));
        Assert.Empty(Application.OpenedURLs);
    }

    [Fact]
    public void LoginShowsTheProfileAndTheGroupsAndLogoutHidesThem()
    {
        Click("LoginButton");

        Assert.Null(ExampleScene.Find<Button>("LoginButton"));
        Assert.Equal("ИВАН", Label("FirstName"));
        Assert.Equal("ПЕТРОВ", Label("SecondName"));
        // Same checks reference identity, so the avatar image must hold the service's own sprite.
        Assert.Same(VkService.GetUser(ExampleScene.PlayerId).Avatar, ExampleScene.Find<Image>("Avatar").sprite);
        // The differing labels show the logged-in player already belongs to the VK game group but
        // not to ours.
        Assert.Equal("Вступить", Label("OurGroupLabel"));
        Assert.Equal("Перейти", Label("VkGameGroupLabel"));
        Click("VkGameGroupButton");
        Assert.Equal(new[] { VkGamePage }, Application.OpenedURLs);

        Click("LogoutButton");

        Assert.NotNull(ExampleScene.Find<Button>("LoginButton"));
        Assert.Null(ExampleScene.Find<Text>("FirstName"));
        Assert.False(VkController.Instance.IsLogged);
    }

    [Fact]
    public void JoiningAGroupTakesYesInThePopup()
    {
        Click("LoginButton");

        Click("OurGroupButton");
        // StartsWith is used because the prompt continues after the line break.
        Assert.StartsWith("Вступить в группу нашей игры?\n", Label("Message"));
        Click("NoButton");
        Assert.Null(ExampleScene.Find<Text>("Message"));
        Assert.False(VkService.IsMember(VkController.OUR_GAME_GROUP, ExampleScene.PlayerId));

        Click("OurGroupButton");
        Click("YesButton");

        Assert.True(VkService.IsMember(VkController.OUR_GAME_GROUP, ExampleScene.PlayerId));
        Assert.Null(ExampleScene.Find<Text>("Message"));
        Assert.Equal("Перейти", Label("OurGroupLabel"));
        Click("OurGroupButton");
        Assert.Equal(new[] { OurGroupPage }, Application.OpenedURLs);
    }

    [Fact]
    public void BackButtonShowsPreviousUnlessTheScreenCameFromTheMenu()
    {
        GameResourcesManager manager = GameResourcesManager.Instance;
        GameObject screen = ExampleScene.Find<GUIVkController>("SettingsScreen").gameObject;
        Assert.Equal("home", ExampleScene.Find<Image>("BackButton").sprite.name);

        // Here VkPanel follows GameOver, so the button offers previous; further down it follows
        // Menu and shows home again.
        manager.ChangeGameProcess(GameProcess.Menu);
        manager.ChangeGameProcess(GameProcess.GameOver);
        manager.ChangeGameProcess(GameProcess.VkPanel);
        screen.SetActive(false);
        screen.SetActive(true);
        Assert.Equal("previous", ExampleScene.Find<Image>("BackButton").sprite.name);

        manager.ChangeGameProcess(GameProcess.Menu);
        manager.ChangeGameProcess(GameProcess.VkPanel);
        screen.SetActive(false);
        screen.SetActive(true);
        Assert.Equal("home", ExampleScene.Find<Image>("BackButton").sprite.name);
    }

    [Fact]
    public void FriendRowsShowTheScoreOrAnInvite()
    {
        Click("LoginButton");
        // Friend1 has a score and so no invite button; Friend2 has no score and gets an invite
        // button instead.
        Assert.Equal("МАРИЯ", Label("Friend1FirstName"));
        Assert.Equal("120", Label("Friend1BestScore"));
        Assert.Null(ExampleScene.Find<Button>("Friend1InviteButton"));
        Assert.Null(ExampleScene.Find<Text>("Friend2BestScore"));

        Click("Friend2InviteButton");
        Assert.Equal("Пригласить ОЛЕГ КУЗНЕЦОВ в игру?", Label("Message"));
        Click("YesButton");

        // After Yes the service records exactly one invite, and the button is disabled with its
        // label changed.
        Assert.Equal(new[] { ExampleScene.FriendId }, VkService.Invites);
        Assert.Null(ExampleScene.Find<Text>("Message"));
        Assert.False(ExampleScene.Find<Button>("Friend2InviteButton").interactable);
        Assert.Equal("Приглашаем", Label("Friend2InviteLabel"));
    }

    [Fact]
    public void RatingRowsShowTheirPlaceAndPollForALateAvatar()
    {
        VkProfile late = Rated(1);
        VkProfile tooLate = Rated(2);
        Assert.Equal("1", Label("Rate1Position"));
        Assert.Equal("ИГРОК1", Label("Rate1FirstName"));
        Assert.Equal("РЕЙТИНГА", Label("Rate1SecondName"));
        Assert.Equal("500", Label("Rate1BestScore"));

        // Five seconds pass with both avatars missing before Rate1's arrives; the next second's
        // check shows it.
        Engine.Run(5);
        late.Avatar = new Sprite("late");
        Engine.Run(1);
        Assert.Equal("late", ExampleScene.Find<Image>("Rate1Avatar").sprite?.name);

        // The sixth empty check was the last.
        tooLate.Avatar = new Sprite("too late");
        // Rate2's avatar appears only after six seconds, and two more seconds leave its image
        // empty.
        Engine.Run(2);
        Assert.Null(ExampleScene.Find<Image>("Rate2Avatar").sprite);
    }

    /// <summary>
    /// Builds a rated profile without an avatar and fills its row: position 1 gives id 2001 and row
    /// Rate1. Returns the profile so the caller can set the avatar later.
    /// </summary>
    private static VkProfile Rated(int position)
    {
        VkProfile profile = new VkProfile
        {
            VkUserInfo = new VkUserInfo { id = 2000 + position, first_name = "Игрок" + position, last_name = "Рейтинга" },
            DBUserInfo = new DBUserInfo { BestScore = 500 },
            Position = position
        };
        ExampleScene.Row("Rate" + position, null).SetRateValues(profile, VkController.Instance);
        return profile;
    }
}
