namespace net.priririx.llama
{
    /// <summary>
    /// Состояние партии и экран, на котором находится игрок.
    /// </summary>
    public enum GameProcess
    {
        Menu,
        Active,
        Loading,
        GameOver,
        VkPanel,
        VkRateTable,
        VkFriends,
        Shop
    }
}
