/*
 * Signs the device's account in through VkService, builds the player's VkProfile with membership
 * of the two game groups, and announces each step through its events. Logout clears the profile,
 * and JoinVkGroup updates its membership flags. Instance finds or makes the one controller, while
 * Awake makes the most recently awoken controller the instance.
 */
using UnityEngine;
using UnityEngine.UI;
using net.priririx.llama.WWWRequest;
using Vk;

namespace net.priririx.llama {
    /// <summary>
    /// Вход игрока в VK, его профиль, группы игры и приглашения друзей.
    /// </summary>
    public class VkController : MonoBehaviour {

        //События
        public delegate void _ChangeBoolDelegate(bool value);

        public delegate void _SpriteDelegate(Sprite sprite);

        public delegate void _GroupDelegate(long groupId);

        public event _ChangeBoolDelegate OnLoginGame;

        public event _ChangeBoolDelegate OnLogoutGame;

        public event _SpriteDelegate OnAvatarDownloadComplete;

        public event _GroupDelegate OnJoinGroupComplete;

        //Группы
        public const long OUR_GAME_GROUP = 104124284;

        public const long VK_GAME_GROUP = 78616012;

        public VkProfile CurrentVkProfile { get; private set; }

        public bool IsLogged {
            // True from a successful Login until Logout, the only places that set
            // CurrentVkProfile.
            get { return CurrentVkProfile != null; }
        }

        #region ресурс ссылка

        private static VkController instance;

        public static VkController Instance {
            get {
                if( instance == null ) {
                    // Only an active VkController is found; failing that, a new object is made,
                    // and its Awake sets instance as well.
                    instance = FindObjectOfType( typeof( VkController ) ) as VkController;
                    if( instance == null ) {
                        GameObject vkControllerGO = new GameObject( "_VkController" );
                        DontDestroyOnLoad( vkControllerGO );
                        instance = vkControllerGO.AddComponent<VkController>();
                    }
                }
                return instance;
            }
        }

        #endregion

        public static bool IsNull {
            // Reads the field directly, so checking it never creates a controller the way Instance
            // does.
            get { return instance == null; }
        }

        private void Awake() {
            instance = this;
            DontDestroyOnLoad( gameObject );
        }

        /// <summary>
        /// Signs in with this device's account, then fetches the avatar. A device without an
        /// account raises OnLoginGame(false).
        /// </summary>
        public void Login() {
            long userId = VkService.Login();
            // A failed login leaves CurrentVkProfile as it was and raises no avatar event.
            if( userId == 0 ) {
                if( null != OnLoginGame ) {
                    OnLoginGame( false );
                }
                return;
            }

            VkService.User user = VkService.GetUser( userId );
            VkProfile profile = new VkProfile();
            profile.VkUserInfo = new VkUserInfo { id = user.Id, first_name = user.FirstName, last_name = user.LastName };
            profile.IsMemberOurGameGroup = VkService.IsMember( OUR_GAME_GROUP, userId );
            profile.IsMemberVkGameGroup = VkService.IsMember( VK_GAME_GROUP, userId );
            // The profile is published and OnLoginGame raised before Avatar is set, so login
            // handlers see a null avatar and must wait for OnAvatarDownloadComplete.
            CurrentVkProfile = profile;
            if( null != OnLoginGame ) {
                OnLoginGame( true );
            }

            profile.Avatar = user.Avatar;
            if( null != OnAvatarDownloadComplete ) {
                OnAvatarDownloadComplete( profile.Avatar );
            }
        }

        public void Logout() {
            VkService.Logout();
            CurrentVkProfile = null;
            if( null != OnLogoutGame ) {
                OnLogoutGame( true );
            }
        }

        /// <summary>
        /// Joins groupId and reports joinedGroupId through OnJoinGroupComplete.
        /// </summary>
        public void JoinVkGroup( long groupId, long joinedGroupId ) {
            // When the join fails, no flag changes and no event is raised.
            if( !VkService.Join( groupId ) ) {
                return;
            }
            // Only the two known groups have flags; any other group still raises the event. The id
            // reported is joinedGroupId, which need not equal groupId.
            if( groupId == OUR_GAME_GROUP ) {
                CurrentVkProfile.IsMemberOurGameGroup = true;
            }
            else if( groupId == VK_GAME_GROUP ) {
                CurrentVkProfile.IsMemberVkGameGroup = true;
            }
            if( null != OnJoinGroupComplete ) {
                OnJoinGroupComplete( joinedGroupId );
            }
        }

        public void OnOpenColorlineGroupVkClick() {
            // Builds the club page address by appending the group id.
            Application.OpenURL( "https://vk.com/club" + OUR_GAME_GROUP );
        }

        public void OnOpenVkGameClick() {
            Application.OpenURL( "https://vk.com/club" + VK_GAME_GROUP );
        }

        public void InviteFriends( long userId, Button inviteButton ) {
            VkService.SendInvite( userId );
        }
    }
}
