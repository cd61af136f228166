// The host's part, which Unity plays in the game: one scene built from the game's classes, their
// serialized fields set as a scene file sets them, and the VK stand-in seeded with this device's
// account, its two friends and the two groups.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using net.priririx.dot.GUI;
using net.priririx.llama;
using net.priririx.llama.GUI;
using net.priririx.llama.WWWRequest;
using Vk;

public static class ExampleScene
{
    /// <summary>
    /// The player's account is also the device account, so Login signs in as this user, who is a
    /// member of VK_GAME_GROUP only.
    /// </summary>
    public const long PlayerId = 1001;
    /// <summary>
    /// This user is a member of OUR_GAME_GROUP and is shown in the first friend row with a best
    /// score of 120; FriendId joins no group and has no game data.
    /// </summary>
    public const long FriendInGameId = 1002;
    public const long FriendId = 1003;

    public static void Build()
    {
        // Every id used below must be seeded here first: Profile and VkController.Login read users
        // back through VkService.GetUser, which gives null for an unknown id.
        VkService.AddUser(PlayerId, "Иван", "Петров");
        VkService.AddUser(FriendInGameId, "Мария", "Смирнова");
        VkService.AddUser(FriendId, "Олег", "Кузнецов");
        VkService.SetDeviceAccount(PlayerId);
        VkService.AddMember(VkController.VK_GAME_GROUP, PlayerId);
        VkService.AddMember(VkController.OUR_GAME_GROUP, FriendInGameId);

        // The templates go in as the serialized field, so they are in place when Awake runs inside
        // AddComponent.
        new GameObject("_GameResourcesManager").AddComponent<GameResourcesManager>(("playerTemplates", new[] {
            new PlayerTemplate { Name = "Classic", CodeId = "template.classic" },
            new PlayerTemplate { Name = "Knight", CodeId = "template.knight" },
            new PlayerTemplate { Name = "Ninja", CodeId = "template.ninja" } }));
        // Its Awake runs here and sets the static instance, so VkController.Instance returns this
        // object instead of making another.
        VkController vkController = new GameObject("VkController").AddComponent<VkController>();

        Transform screen = Node("SettingsScreen", null);
        Transform loginPanel = Node("LoginPanel", screen);
        Button("LoginButton", loginPanel, null).onClick.AddListener(vkController.Login);
        Transform userInfoPanel = Node("UserInfoPanel", screen);
        Text firstName = Add<Text>("FirstName", userInfoPanel);
        Text secondName = Add<Text>("SecondName", userInfoPanel);
        Image avatar = Add<Image>("Avatar", userInfoPanel);
        Button("LogoutButton", userInfoPanel, null).onClick.AddListener(vkController.Logout);
        // The label Text is the button's only child, which is why GetChild(0) finds it in the
        // GUIVkController fields below.
        Button ourGroupButton = Button("OurGroupButton", screen, "OurGroupLabel");
        Button vkGameGroupButton = Button("VkGameGroupButton", screen, "VkGameGroupLabel");
        Image backButton = Add<Image>("BackButton", screen);

        Transform popup = Node("Popup", screen);
        // The popup is deactivated before its component is added, so GUIPopupWindow's Awake waits
        // until the popup is shown. Until then Message, YesButton and NoButton stay out of
        // Engine.Active, and so out of Find, Click and the printed output.
        popup.gameObject.SetActive(false);
        GUIPopupWindow popupWindow = popup.gameObject.AddComponent<GUIPopupWindow>(
            ("MessageLabel", Add<Text>("Message", popup)),
            ("YesButton", Button("YesButton", popup, null)),
            ("NoButton", Button("NoButton", popup, null)));

        Transform inviteFriendsPanel = Node("InviteFriendsPanel", screen);
        GUIVkUserValue friendInGameRow = Row("Friend1", inviteFriendsPanel);
        GUIVkUserValue friendRow = Row("Friend2", inviteFriendsPanel);

        // The screen is active, so GUIVkController's Awake runs inside this call with every field
        // below already set.
        screen.gameObject.AddComponent<GUIVkController>(
            ("vkUserInfoPanel", userInfoPanel.gameObject),
            ("vkLoginPanel", loginPanel.gameObject),
            ("firstNameLabel", firstName),
            ("secondNameLabel", secondName),
            ("avatarSprite", avatar),
            ("groupVkOurGameButton", ourGroupButton),
            ("groupVkGameButton", vkGameGroupButton),
            ("groupOurVkGameButtonLabel", ourGroupButton.transform.GetChild(0).GetComponent<Text>()),
            ("groupVkGameButtonLabel", vkGameGroupButton.transform.GetChild(0).GetComponent<Text>()),
            ("popupWindow", popupWindow),
            ("vkInviteFriendsPanel", inviteFriendsPanel.gameObject),
            ("backButtonImage", backButton),
            ("homeButtonSprite", new Sprite("home")),
            ("prevButtonSprite", new Sprite("previous")));

        friendInGameRow.SetGUIPopupWindowInstance(popupWindow);
        // The first row's profile carries game data with a best score of 120; the second row's
        // profile has none.
        friendInGameRow.SetFriendValues(Profile(FriendInGameId, new DBUserInfo { BestScore = 120 }), true, vkController);
        friendRow.SetGUIPopupWindowInstance(popupWindow);
        friendRow.SetFriendValues(Profile(FriendId, null), false, vkController);

        // This is a root object outside SettingsScreen, so its activity never depends on the
        // screen's.
        Node("LoadingLabel", null).gameObject.AddComponent<TweenText>(("section", "LoadingScreen"), ("key", "Loading"));
    }

    /// <summary>A row of the friends or rating list; its parts are named after it.</summary>
    public static GUIVkUserValue Row(string name, Transform parent)
    {
        // Each part is named after the row, so Click("Friend1InviteButton") reaches the first
        // row's invite button.
        Transform row = Node(name, parent);
        return row.gameObject.AddComponent<GUIVkUserValue>(
            ("positionLabel", Add<Text>(name + "Position", row)),
            ("firstNameLabel", Add<Text>(name + "FirstName", row)),
            ("secondNameLabel", Add<Text>(name + "SecondName", row)),
            ("avatarSprite", Add<Image>(name + "Avatar", row)),
            ("inviteButton", Button(name + "InviteButton", row, name + "InviteLabel")),
            ("bestScoreLabel", Add<Text>(name + "BestScore", row)));
    }

    public static T Find<T>(string name) where T : Component
    {
        // Only objects active in the hierarchy count; when names repeat, the object made first
        // wins, and the result is null when nothing matches.
        return Engine.Active<T>().FirstOrDefault(component => component.gameObject.name == name);
    }

    /// <summary>
    /// Passes a click on to the active button of that name, as the engine's event system does
    /// when it is interactable; false when no active button has the name.
    /// </summary>
    public static bool Click(string name)
    {
        Button button = Find<Button>(name);
        if (button != null && button.interactable)
            button.onClick.Invoke();
        // A found but non-interactable button also gives true, so the caller treats the name as
        // known even though nothing fired.
        return button != null;
    }

    private static VkProfile Profile(long id, DBUserInfo dbUserInfo)
    {
        VkService.User user = VkService.GetUser(id);
        return new VkProfile
        {
            VkUserInfo = new VkUserInfo { id = id, first_name = user.FirstName, last_name = user.LastName },
            DBUserInfo = dbUserInfo,
            Avatar = user.Avatar
        };
    }

    private static Transform Node(string name, Transform parent)
    {
        Transform node = new GameObject(name).transform;
        // Setting parent also appends to the parent's child list, so GetChild indexes follow
        // creation order; a null parent leaves a root object.
        node.parent = parent;
        return node;
    }

    private static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Node(name, parent).gameObject.AddComponent<T>();
    }

    private static Button Button(string name, Transform parent, string label)
    {
        Button button = Add<Button>(name, parent);
        // With a null label the button has no children.
        if (label != null)
            Add<Text>(label, button.transform);
        return button;
    }
}
