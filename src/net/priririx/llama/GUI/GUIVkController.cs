/*
 * Keeps a settings panel in step with VkController's login state. OnEnable subscribes to the
 * login, logout, avatar and group-join events, picks the back-button sprite and refreshes at once;
 * OnDisable unsubscribes. SetVkPanelsValues is the one refresh path. It switches the user-info,
 * login and invite panels. It also sets up the two group buttons: each either opens its group,
 * when the profile is already a member, or shows a shared yes/no popup whose Yes calls
 * JoinVkGroup. When a join completes, the matching button is switched to the open action.
 */
using UnityEngine;
using net.priririx.Lang;
using UnityEngine.UI;
using net.priririx.llama;

namespace net.priririx.llama.GUI
{
    public class GUIVkController : MonoBehaviour 
    {
        [SerializeField]
        private GameObject vkUserInfoPanel;
        [SerializeField]
        private GameObject vkLoginPanel;
        
        [SerializeField]
        private Text firstNameLabel;
        [SerializeField]
        private Text secondNameLabel;
        [SerializeField]
        private Image avatarSprite;

        [SerializeField]
        private Color32 notActiveButtonColor;

        [SerializeField]
        private Button groupVkOurGameButton;
        [SerializeField]
        private Button groupVkGameButton;
        [SerializeField]
        private Text groupOurVkGameButtonLabel;
        [SerializeField]
        private Text groupVkGameButtonLabel;

        [SerializeField]
        private GUIPopupWindow popupWindow;
        [SerializeField]
        private GameObject vkInviteFriendsPanel;

        [SerializeField]
        private Image backButtonImage;
        [SerializeField]
        private Sprite homeButtonSprite;
        [SerializeField]
        public Sprite prevButtonSprite;
        
        private void OnEnable()
        {
            // Each += here has a matching -= in OnDisable, so handlers do not pile up when the
            // panel is enabled and disabled repeatedly.
            VkController.Instance.OnLoginGame += LoggedInHandler;
            VkController.Instance.OnLogoutGame += LoggedOutHandler;
            VkController.Instance.OnAvatarDownloadComplete += AvatarDownloadHandler;
            VkController.Instance.OnJoinGroupComplete += vkController_OnJoinGroupComplete;


            // Any last process other than Menu gets the previous-screen sprite; only Menu gets the
            // home sprite.
            if(GameResourcesManager.Instance.LastGameProcess != GameProcess.Menu)
            {
                backButtonImage.sprite = prevButtonSprite;
            }
            else
            {
                backButtonImage.sprite = homeButtonSprite;
            }
      
            // Refreshes now rather than waiting for an event, so a panel enabled while already
            // logged in or logged out shows the right state straight away.
            SetVkPanelsValues();
        }

        private void OnDisable()
        {
            // When VkController.IsNull reports true, unsubscribing is skipped and Instance is not
            // touched.
            if (!VkController.IsNull)
            {
                VkController.Instance.OnLoginGame -= LoggedInHandler;
                VkController.Instance.OnLogoutGame -= LoggedOutHandler;
                VkController.Instance.OnAvatarDownloadComplete -= AvatarDownloadHandler;
                VkController.Instance.OnJoinGroupComplete -= vkController_OnJoinGroupComplete;
            }
        }

        /// <summary>
        /// The bool argument is ignored. Both login and logout just redo the full refresh, which
        /// reads IsLogged itself.
        /// </summary>
        private void LoggedInHandler(bool flag)
        {
            SetVkPanelsValues();
        }

        private void LoggedOutHandler(bool flag)
        {
            SetVkPanelsValues();
        }

        /// <summary>
        /// Only the two known group ids are acted on; any other id does nothing. RemoveAllListeners
        /// first drops the join-popup listener set by SetVkPanelsValues, so the button opens the
        /// group instead of offering to join again.
        /// </summary>
        private void vkController_OnJoinGroupComplete(long groupId) 
        {
            if (groupId == VkController.OUR_GAME_GROUP) 
            {
                groupVkOurGameButton.onClick.RemoveAllListeners();
                groupVkOurGameButton.onClick.AddListener(VkController.Instance.OnOpenColorlineGroupVkClick);
                groupOurVkGameButtonLabel.text = LanguageManager.Instance.GetText("SettingsScreen", "Move");
            }
            else if (groupId == VkController.VK_GAME_GROUP)
            {
                groupVkGameButton.onClick.RemoveAllListeners();
                groupVkGameButton.onClick.AddListener(VkController.Instance.OnOpenVkGameClick);
                groupVkGameButtonLabel.text = LanguageManager.Instance.GetText("SettingsScreen", "Move");
            }
        }

        /// <summary>
        /// An avatar can arrive after the panel was filled, so this replaces whatever sprite
        /// SetVkPanelsValues set or left.
        /// </summary>
        private void AvatarDownloadHandler(Sprite userAvatar)
        {
            avatarSprite.sprite = userAvatar;
        }

        /// <summary>
        /// Can be called repeatedly without stacking button actions, because every branch clears a
        /// button's listeners before adding exactly one.
        /// </summary>
        private void SetVkPanelsValues()
        {
            if (VkController.Instance.IsLogged)
            {

                vkUserInfoPanel.SetActive(true);
                vkLoginPanel.SetActive(false);

                if(VkController.Instance.CurrentVkProfile.IsMemberOurGameGroup)
                {
                    groupVkOurGameButton.onClick.RemoveAllListeners();
                    groupVkOurGameButton.onClick.AddListener(VkController.Instance.OnOpenColorlineGroupVkClick);
                    groupOurVkGameButtonLabel.text = LanguageManager.Instance.GetText("SettingsScreen", "Move");
                }
                else
                {
                    groupVkOurGameButton.onClick.RemoveAllListeners();
                    // The click only prepares and shows the popup. The popup's Yes and No
                    // listeners are replaced on every click because the same popup also serves the
                    // other group button.
                    groupVkOurGameButton.onClick.AddListener(() =>
                    {
                        popupWindow.gameObject.SetActive(true);

                        popupWindow.YesButton.onClick.RemoveAllListeners();
                        popupWindow.YesButton.onClick.AddListener(() => 
                        {
                            // Joining does not change this button directly. The switch to the open
                            // action happens in vkController_OnJoinGroupComplete when the join
                            // event reports this group id.
                            VkController.Instance.JoinVkGroup(VkController.OUR_GAME_GROUP, VkController.OUR_GAME_GROUP);
                            popupWindow.gameObject.SetActive(false);
                        });

                        popupWindow.NoButton.onClick.RemoveAllListeners();
                        popupWindow.NoButton.onClick.AddListener(() =>
                        {
                            popupWindow.gameObject.SetActive(false);
                        });

                        // Environment.NewLine is passed as a format argument so the localized
                        // message can place its line breaks.
                        popupWindow.MessageLabel.text = LanguageManager.Instance.Format("SettingsScreen", "MessageColorlineGroup", System.Environment.NewLine);
                    });
                    groupOurVkGameButtonLabel.text = LanguageManager.Instance.GetText("SettingsScreen", "Join");
                }

                if(VkController.Instance.CurrentVkProfile.IsMemberVkGameGroup)
                {
                    groupVkGameButton.onClick.RemoveAllListeners();
                    groupVkGameButton.onClick.AddListener(VkController.Instance.OnOpenVkGameClick);
                    groupVkGameButtonLabel.text = LanguageManager.Instance.GetText("SettingsScreen", "Move");
                }
                else
                {
                    // Same popup flow as the first group button, but with the VK_GAME_GROUP id and
                    // its own message key.
                    groupVkGameButton.onClick.RemoveAllListeners();
                    groupVkGameButton.onClick.AddListener(() =>
                    {
                        popupWindow.gameObject.SetActive(true);

                        popupWindow.YesButton.onClick.RemoveAllListeners();
                        popupWindow.YesButton.onClick.AddListener(() => 
                        {
                            VkController.Instance.JoinVkGroup(VkController.VK_GAME_GROUP, VkController.VK_GAME_GROUP);
                            popupWindow.gameObject.SetActive(false);
                        });

                        popupWindow.NoButton.onClick.RemoveAllListeners();
                        popupWindow.NoButton.onClick.AddListener(() =>
                        {
                            popupWindow.gameObject.SetActive(false);
                        });

                        popupWindow.MessageLabel.text = LanguageManager.Instance.Format("SettingsScreen", "MessageVkGameGroup", System.Environment.NewLine);
                    });
                    groupVkGameButtonLabel.text = LanguageManager.Instance.GetText("SettingsScreen", "Join");
                }

                vkInviteFriendsPanel.SetActive(true);
            }
            else
            {
                groupVkOurGameButton.onClick.RemoveAllListeners();
                // When logged out, both buttons get an empty action after clearing, so clicks do
                // nothing while the labels read Join.
                groupVkOurGameButton.onClick.AddListener(() => { });
                groupOurVkGameButtonLabel.text = LanguageManager.Instance.GetText("SettingsScreen", "Join");

                groupVkGameButton.onClick.RemoveAllListeners();
                groupVkGameButton.onClick.AddListener(() => { });
                groupVkGameButtonLabel.text = LanguageManager.Instance.GetText("SettingsScreen", "Join");

                vkUserInfoPanel.SetActive(false);
                vkLoginPanel.SetActive(true);
                vkInviteFriendsPanel.SetActive(false);
            }


            // This checks the activeSelf value set just above, so the names and avatar are filled
            // only in the logged-in branch. If Avatar is still null, the old sprite stays until
            // AvatarDownloadHandler delivers one.
            if (vkUserInfoPanel.activeSelf)
            {
                firstNameLabel.text = VkController.Instance.CurrentVkProfile.VkUserInfo.first_name.ToUpper();
                secondNameLabel.text = VkController.Instance.CurrentVkProfile.VkUserInfo.last_name.ToUpper();

                if(VkController.Instance.CurrentVkProfile.Avatar!= null)
                {
                    avatarSprite.sprite = VkController.Instance.CurrentVkProfile.Avatar;
                }
                
            }        
        }
    }
}
