/*
 * Names the kinds of GUI click actions as a plain enum, numbered implicitly from zero in the order
 * they are declared.
 */
namespace net.priririx.llama.GUI
{
    public enum ClickType
    {
        /// <summary>
        /// ToGame is 0 and each later member adds one, so inserting or reordering members shifts
        /// the numeric value of every member after it.
        /// </summary>
        ToGame,
        ToMenu,
        ToVkPanel,
        ToVkFriends,
        ToGameOver,
        ToRestartGame,
        ToLoadingProcess,
        ToRateTable,
        ToContinueGame,
        NeedShowRewardedVideoForDiamond,
        ShareResult,
        ToGameShop,
        VkLogin,
        VkLogout,
        IAPRestore,
        ToBackProcessFromStack,
        BuyNoAds,
        SoundChange,
        MusicChange,
        ContinueDeactivate,
        NeedShowRewardedVideoForContinueGame
    }
}
