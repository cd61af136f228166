using UnityEngine;

namespace net.priririx.llama.WWWRequest
{
    /// <summary>
    /// A VK user as the game knows them: VK data, the game's own data, avatar and rating place.
    /// </summary>
    public class VkProfile
    {
        public VkUserInfo VkUserInfo;
        public DBUserInfo DBUserInfo;
        public Sprite Avatar;
        public int Position;
        public bool IsMemberOurGameGroup;
        public bool IsMemberVkGameGroup;
    }
}
