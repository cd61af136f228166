/*
 * Fills one row of a friend list or rating list from a VkProfile, and keeps checking for data that
 * may arrive later. SetFriendValues and SetRateValues copy names, score and avatar into the row.
 * If the avatar or a positive best score is not ready yet, they set flags that Update checks once
 * per second, giving up after six misses in a row. OnEnable sets those flags again for a profile
 * that is already assigned. For friends not in the game, the invite button opens a shared popup;
 * its Yes calls VkController.InviteFriends and disables the button.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using net.priririx.llama.WWWRequest;
using net.priririx.Lang;

namespace net.priririx.llama.GUI
{
    public class GUIVkUserValue : MonoBehaviour
    {
        [SerializeField]
        private Text positionLabel;
        [SerializeField]
        private Text firstNameLabel;
        [SerializeField]
        private Text secondNameLabel;
        [SerializeField]
        private Image avatarSprite;
        [SerializeField]
        private Button inviteButton;
        [SerializeField]
        private Text bestScoreLabel;

        /// <summary>
        /// Not serialized. It must be set through SetGUIPopupWindowInstance before an invite is
        /// clicked, because ShowPopupInviteFriend uses it directly.
        /// </summary>
        private GUIPopupWindow popupWindow;
        private VkProfile vkProfile;
        private VkController vkController;

        private bool isNeedCheckAvatar;
        private bool isCheckBestScoreValue;

        private float timeIsNeedCheckAvatar;
        private float timeIsNeedCheckBestScore;

        float attempsIsNeedCheckAvatar;
        float attempsIsNeedCheckBestScore;

        /// <summary>
        /// Each check runs on a one-second timer rather than every frame: deltaTime adds up to 1,
        /// one check runs, then the timer resets. At 60 fps that is about 60 frames per check.
        /// After the sixth miss the counter reaches 6, which is greater than 5, so checking stops
        /// and the counter resets to 0.
        /// </summary>
        private void Update()
        {
            if (isNeedCheckAvatar)
            {
                timeIsNeedCheckAvatar += Time.deltaTime;
             
                if (timeIsNeedCheckAvatar >= 1.0f)
                {
                    // vkProfile is non-null here, because every path that sets this flag assigns
                    // or checks vkProfile first.
                    if (vkProfile.Avatar != null)
                    {
                        avatarSprite.sprite = vkProfile.Avatar;
                        this.isNeedCheckAvatar = false;
                    }
                    else 
                    {
                        attempsIsNeedCheckAvatar++;
                        if (attempsIsNeedCheckAvatar > 5.0f) 
                        {
                            this.isNeedCheckAvatar = false;
                            attempsIsNeedCheckAvatar = 0.0f;
                        }
                    }

                    timeIsNeedCheckAvatar = 0.0f;
                }
            }

            if (isCheckBestScoreValue)
            {
                timeIsNeedCheckBestScore += Time.deltaTime;

                if (timeIsNeedCheckBestScore >= 1.0f)
                {
                    // A zero score counts as not yet loaded. Once a positive score is found the
                    // flag stays set, so the label is rewritten every second after that.
                    if (vkProfile.DBUserInfo != null && vkProfile.DBUserInfo.BestScore > 0 )
                    {
                        bestScoreLabel.text = vkProfile.DBUserInfo.BestScore.ToString();
                    }
                    else
                    {
                        attempsIsNeedCheckBestScore++;
                        if (attempsIsNeedCheckBestScore > 5.0f) 
                        {
                            this.isCheckBestScoreValue = false;
                            attempsIsNeedCheckBestScore = 0.0f;
                        }
                    }

                    timeIsNeedCheckBestScore = 0.0f;
                }
            }
        }

        /// <summary>
        /// Turns checking back on when the row becomes active again with a profile already set,
        /// restarting the timers and counters. Here a null DBUserInfo does not start score
        /// checking, whereas SetFriendValues starts it in that case.
        /// </summary>
        private void OnEnable()
        {
            if (vkProfile != null)
            {
                if (vkProfile.Avatar == null)
                {
                    timeIsNeedCheckAvatar = 0.0f;
                    attempsIsNeedCheckAvatar = 0.0f;
               
                    this.isNeedCheckAvatar = true;
                }

                if (vkProfile.DBUserInfo != null && vkProfile.DBUserInfo.BestScore == 0)
                {
                    timeIsNeedCheckBestScore = 0.0f;
                    attempsIsNeedCheckBestScore = 0.0f;

                    this.isCheckBestScoreValue = true;
                }
            }
           
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// isInGame chooses between showing the best score and showing the invite button. The first
        /// log line reads vkFr.VkUserInfo names, so vkFr and its VkUserInfo must be non-null on
        /// entry.
        /// </summary>
        public void SetFriendValues(VkProfile vkFr, bool isInGame, VkController vkCont)
        {
            

            Debug.Log("VkProfile : " + (vkFr == null) + ", vkCont: " + (vkCont == null) + ", vkFr.VkUserInfo.first_name.ToUpper(): " + vkFr.VkUserInfo.first_name.ToUpper() + ", vkFr.VkUserInfo.last_name.ToUpper(): "  + vkFr.VkUserInfo.last_name.ToUpper() 
            + ", isInGame: " + isInGame);

            vkProfile = vkFr;
            firstNameLabel.text = vkFr.VkUserInfo.first_name.ToUpper();
            secondNameLabel.text = vkFr.VkUserInfo.last_name.ToUpper();

            vkController = vkCont;

            Debug.Log("if (vkFr.Avatar == null)");

            if (vkFr.Avatar == null)
            {
                this.isNeedCheckAvatar = true;
                Debug.Log("isNeedCheckAvatar = true;");
            }
            else
            {
                Debug.Log("avatarSprite.sprite = vkFr.Avatar;");
                avatarSprite.sprite = vkFr.Avatar;
            }


            if (isInGame)
            {
                Debug.Log("if (isInGame)");
                bestScoreLabel.gameObject.SetActive(true);
                Debug.Log("bestScoreLabel.gameObject.SetActive(true);");
                inviteButton.gameObject.SetActive(false);
                Debug.Log("inviteButton.gameObject.SetActive(false);");

                // If DBUserInfo is missing, the label is left untouched. A zero score is shown,
                // but score checking still starts in Update.
                if (vkProfile.DBUserInfo != null)
                {
                    bestScoreLabel.text = vkProfile.DBUserInfo.BestScore.ToString();
                    Debug.Log("bestScoreLabel.text = vkProfile.DBUserInfo.BestScore.ToString();");

                    if (vkProfile.DBUserInfo.BestScore == 0)
                    {
                        this.isCheckBestScoreValue = true;
                    }
                }
                else
                {
                    this.isCheckBestScoreValue = true;
                }
            }
            else
            {
                Debug.Log("bestScoreLabel.gameObject.SetActive(false);");
                bestScoreLabel.gameObject.SetActive(false);
                inviteButton.gameObject.SetActive(true);
                // The lambda calls ToUpper on vkFr's names each time it is clicked, not when the
                // listener is added.
                inviteButton.onClick.AddListener(() => {
                    ShowPopupInviteFriend(vkFr.VkUserInfo.first_name.ToUpper(), vkFr.VkUserInfo.last_name.ToUpper());
                }
                );
                Debug.Log("inviteButton.onClick.AddListener(() => ");
            }
        }

        /// <summary>
        /// Reads DBUserInfo.BestScore directly, so DBUserInfo must be non-null here, and this
        /// method never starts score checking. Avatar checking is turned on only if the row is
        /// active; an inactive row has it turned on by OnEnable when it becomes active.
        /// </summary>
        public void SetRateValues(VkProfile vkPr, VkController vkCont) 
        {
            vkProfile = vkPr;
            firstNameLabel.text = vkProfile.VkUserInfo.first_name.ToUpper();
            secondNameLabel.text = vkProfile.VkUserInfo.last_name.ToUpper();
            bestScoreLabel.text = vkProfile.DBUserInfo.BestScore.ToString();

            positionLabel.text = vkProfile.Position.ToString();

            vkController = vkCont;

            if (vkPr.Avatar == null)
            {
                if (gameObject.activeSelf)
                {
                    this.isNeedCheckAvatar = true;
                }
            }
            else
            {
                avatarSprite.sprite = vkProfile.Avatar;
            }
        }

        public void SetGUIPopupWindowInstance(GUIPopupWindow pWindow)
        {
            Debug.Log("SetGUIPopupWindowInstance: " + (pWindow == null));
            popupWindow = pWindow;
        }

        /// <summary>
        /// Yes and No listeners are cleared before new ones are added, because rows share one
        /// popup. Yes hides the popup before starting the invite.
        /// </summary>
        private void ShowPopupInviteFriend(string firstName, string secondName)
        {
            popupWindow.gameObject.SetActive(true);

            popupWindow.MessageLabel.text = LanguageManager.Instance.Format( "FriendsScreen", "InviteMessagePopup",
                                                                            firstName, secondName);

            popupWindow.NoButton.onClick.RemoveAllListeners();
            popupWindow.NoButton.onClick.AddListener(() =>
            {
                popupWindow.gameObject.SetActive(false);
            });

            popupWindow.YesButton.onClick.RemoveAllListeners();
            popupWindow.YesButton.onClick.AddListener(() => 
            {
                popupWindow.gameObject.SetActive(false);
                OnClickInviteButton();
            });

            
        }

        /// <summary>
        /// The button is passed to InviteFriends, then disabled, and its first child's Text is set
        /// to the localized Inviting text.
        /// </summary>
        private void OnClickInviteButton() 
        {
            vkController.InviteFriends(vkProfile.VkUserInfo.id, inviteButton);
            inviteButton.interactable = false;
            inviteButton.transform.GetChild(0).GetComponent<Text>().text = LanguageManager.Instance.GetText("FriendsScreen", "Inviting");
        }

        /// <summary>
        /// Coroutine form of the avatar check: it waits at most five one-second intervals for
        /// Avatar, then applies it if it is present.
        /// </summary>
        IEnumerator CheckFriendAvatar() 
        {   
            int count = 0;
            while (vkProfile.Avatar == null && count < 5)
            {
                count++;
                yield return new WaitForSeconds(1.0f);
            }

            if (vkProfile.Avatar != null )
            {
                avatarSprite.sprite = vkProfile.Avatar;
            }
            
        }

        /// <summary>
        /// Same pattern for the best score. It reads DBUserInfo on every loop, so DBUserInfo must
        /// be non-null for the whole wait.
        /// </summary>
        IEnumerator CheckBestScoreValue()
        {
            int count = 0;
            while (vkProfile.DBUserInfo.BestScore == 0 && count < 5)
            {
                count++;
                yield return new WaitForSeconds(1.0f);
                
            }

            if (vkProfile.DBUserInfo.BestScore > 0)
            {
               bestScoreLabel.text = vkProfile.DBUserInfo.BestScore.ToString();
            }
        }
    }
}
