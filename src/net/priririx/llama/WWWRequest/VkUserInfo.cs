namespace net.priririx.llama.WWWRequest
{
    /// <summary>
    /// A user's data as VK gives it.
    /// </summary>
    public class VkUserInfo
    {
        public long id;
        public string first_name;
        public string last_name;
    }
}
