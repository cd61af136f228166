namespace net.priririx.llama
{
    /// <summary>
    /// Облик игрока: имя, код товара в магазине и куплен ли он.
    /// </summary>
    [System.Serializable]
    public class PlayerTemplate
    {
        public string Name;
        public string CodeId;
        public bool IsBuy;
    }
}
