namespace net.priririx.llama.WWWRequest
{
    /// <summary>
    /// A user's data in the game's own database.
    /// </summary>
    public class DBUserInfo
    {
        public int BestScore;
    }
}
